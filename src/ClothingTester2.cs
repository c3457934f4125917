/*
 * Test scene that lays out, for each head in the prefab factory, a row of bodies, each wearing one
 * item of the chosen clothing type, so every item can be seen on every character. The bodies spin
 * slowly, and the arrow keys slide the camera between two stored positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ClothingTester2 : MonoBehaviour {
    private UnityEngine.Vector3 cameraStart;
    private UnityEngine.Vector3 cameraEnd;
    public Clothing.Type clothingType;
    private List<Transform> testTransforms = new List<Transform>();


    // Use this for initialization
    void Start () {
        Vector3 cursor = Vector3.zero;

        foreach( var pair in PrefabFactory.Instance.headEntries) { 
            // Rows start at x 0, each 4 units below the previous one, with bodies 2 units apart.
            CompareClothingTypes( cursor, Vector3.right*2f, clothingType, pair.id );
            cursor -= Vector3.up*4f;
        }
	}
	
    void CompareClothingTypes( Vector3 startPos, Vector3 spacing, Clothing.Type clothingType, string characterId ) {

        // Get all the clothing of this type
        List<string> clothingIds = PrefabFactory.Instance.AllClothingIds(clothingType);
        Vector3 cursor = Vector3.zero;

        // The camera limits are reassigned on every call, so the values from the last row are the
        // ones kept.
        cameraStart = new Vector3(startPos.x, 0f, -6f);

        // Instantiate test instances side by side
        for(int i = 0; i < clothingIds.Count; i++){
            Head head = PrefabFactory.Instance.CreateHeadPrefab(characterId).GetComponent<Head>();
            Body body = head.CreateBody();
            // The animator is disabled, so the bodies do not animate apart from the spin in
            // Update.
            body.GetComponentInChildren<Animator>().enabled = false;
            body.transform.position = startPos + cursor;
            cursor += spacing;
            body.RigHead(head);

            Clothing item = PrefabFactory.Instance.CreateClothingPrefab(clothingIds[i]).GetComponent<Clothing>();
            body.RigClothing(item, true, true);

            testTransforms.Add( body.transform );
            foreach(var mr in body.GetComponentsInChildren<MeshRenderer>()) {
                mr.receiveShadows = false;
            }
        }

        // For example, five items place bodies at x 0, 2, 4, 6 and 8 and leave cursor at 10, so
        // the camera can move from x 0 to x 10.
        cameraEnd = new Vector3(startPos.x + cursor.x, 0f, -6f);
        Camera.main.transform.position = cameraStart; 
    }

    void Update() {
        foreach(var t in testTransforms) {
            t.Rotate( Vector3.up*Time.deltaTime*20);
        }

        if( Input.GetKey(KeyCode.RightArrow) ) {
            // Moves at 7 units per second; the right arrow takes precedence when both arrows are
            // held.
            Camera.main.transform.position = Vector3.MoveTowards( Camera.main.transform.position, cameraEnd, 7f*Time.deltaTime );
        } else if( Input.GetKey(KeyCode.LeftArrow) ) {
            Camera.main.transform.position = Vector3.MoveTowards( Camera.main.transform.position, cameraStart, 7f*Time.deltaTime );
        }

    }
}
