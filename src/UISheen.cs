using UnityEngine;
using System.Collections;
using UnityEngine.AI;

public partial class UISheen : MonoBehaviour {
    private float firstWaitOffset;
    public Animator anim;


    void OnEnable() {
        // A random offset of 1 to 3 seconds is added only to the first wait, so sheens on several
        // buttons start out of step.
        firstWaitOffset = Random.Range(1f, 3f);
        anim.SetBool("Swipe", true);
    }

    public void OnFocus() {
        anim.SetBool("Swipe", true);
    }

    // Update is called once per frame
    void Update() {

        // Starting WaitTimer clears Swipe at once, so only one timer runs per cycle.
        if(anim.GetBool("Swipe")) {
            StartCoroutine(WaitTimer());
        }
    }

    IEnumerator WaitTimer() {
        anim.SetBool("Swipe", false);

        // Each later wait is 2 to 5 seconds, since firstWaitOffset is zeroed after the first.
        yield return Util.WaitForSeconds(Random.Range(2f + firstWaitOffset, 5f + firstWaitOffset));

        firstWaitOffset = 0;
        anim.SetBool("Swipe", true);
    }
}
