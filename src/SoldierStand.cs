/*
 * Keeps one persistent menu stand. Each time it is enabled, it clears whatever is under bodyParent
 * and builds a fresh character there from the selected head, with the default weapon and the Menu
 * animation trigger.
 */
using System.Collections;
using UnityEngine;

public partial class SoldierStand : MonoBehaviour
{
    public UnityEngine.Transform bodyParent;
    public static SoldierStand _instance;

    public static SoldierStand Instance()
    {
        return _instance;
    }

    private void Awake()
    {
        // The last stand to wake becomes the instance returned by Instance().
        SoldierStand._instance = this;
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
    }

    private void OnEnable()
    {
        this.Repopulate();
    }

    public void Repopulate()
    {
        // Clothing is recycled first, so its pieces return to the pool before the remaining
        // children are destroyed.
        foreach (Clothing clothing in this.bodyParent.GetComponentsInChildren<Clothing>())
        {
            if (clothing != this.bodyParent)
            {
                clothing.Recycle();
            }
        }
        foreach (Transform child in this.bodyParent)
        {
            if (child != this.bodyParent)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }
        Head head = Head.Create(Head.SelectedHeadId());
        Body body = head.CreateBody();
        body.GetComponentInChildren<Animator>().SetTrigger("Menu");
        body.transform.SetParent(this.bodyParent);
        body.transform.localScale = Vector3.one;
        body.transform.localPosition = Vector3.zero;
        body.transform.localRotation = Quaternion.identity;
        body.RigHead(head);
        body.RigAimUpPivot();
        Weapon w = Weapon.CreateFromDescriptor(Weapon.defaultDescriptor);
        body.RigWeapon(w);
        base.StartCoroutine(this.WaitThenChangeLayer(body));
    }

    /// <summary>
    /// The layer change waits one frame, then moves the whole body hierarchy to the UI_World layer.
    /// </summary>
    private IEnumerator WaitThenChangeLayer(Body b)
    {
        yield return null;
        Util.SetLayerRecursively(b.gameObject, LayerMask.NameToLayer("UI_World"));
        yield break;
    }

    private void Update()
    {
    }
}
