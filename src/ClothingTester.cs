/*
 * Test scene that pairs heads with bodies, spins the bodies, and keeps dressing them in random
 * clothing while the heads switch between shooting and normal faces. Both coroutines started in
 * Start loop forever.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class ClothingTester : MonoBehaviour {
    public Head[] heads;
    public Body[] bodies;
    public Clothing[] clothing;


    void Start() {
        // Loops over heads, so bodies must have at least as many entries as heads.
        for(int i = 0; i < heads.Length; i++) {
            bodies[i].SetHead(heads[i]);
            bodies[i].GetComponent<Animator>().SetTrigger("walk");
        }

        StartCoroutine( TestClothing() );
        StartCoroutine( Chomp() );
    }

    void Update() {
        foreach(var body in bodies) {
            // Sets an absolute angle from Time.time, which turns the bodies 20 degrees per second.
            body.transform.rotation = Quaternion.Euler(Vector3.up*Time.time*20);
        }
    }

    IEnumerator TestClothing() {
        while(true) {
            yield return new WaitForSeconds(0.2f);

            // Every 0.2 seconds there is a 10% chance that all clothing is cleared first.
            if(Random.Range(0f, 1f) < 0.1f) {
                foreach(var body in bodies) {
                    body.ClearClothing();
                }
            }

            int clothingIndex = Random.Range(0, clothing.Length);

            foreach(var body in bodies) {
                // Each body gets its own instance of the same randomly chosen prefab.
                Clothing instance = Instantiate<Clothing>( clothing[clothingIndex] );
                instance.gameObject.SetActive(true);

                body.RigClothing( instance, true, true );                               
            }
        }       
    }

    IEnumerator Chomp() {
        while(true) {
            yield return new WaitForSeconds(1f);
            foreach(Head head in heads) {
                head.ShowShootingHead();
            }
            
            yield return new WaitForSeconds(1f);
            foreach(Head head in heads) {
                head.ShowNormalHead();
            }
        }
    }
}
