/*
 * Draws one milestone on the trophy road and translates fixed English labels under it. Refresh
 * sets the node from the milestone and the trophy counts: two fill bars spanning from the previous
 * node's threshold to this one, the reached and claimed states, and two flags passed in by the
 * caller. TryClaim claims the prize, then has the enclosing MenuTrophyRoad show the confirmation
 * and redraw.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public partial class TrophyRoadNode : MonoBehaviour
{
    /// <summary>
    /// Supplies this node's trophy threshold and its reached and claimed state; Refresh also reads
    /// the previous node's milestone.
    /// </summary>
    public Milestone milestone;
    /// <summary>
    /// Fill for the current trophy count; fillBarHigh uses the highest count reached.
    /// </summary>
    public Image fillBar;
    public Image fillBarHigh;
    public GameObject achievedObj;
    public GameObject unachievedObj;
    /// <summary>
    /// claimButtons, notificationObjs and animator follow the ready state, meaning reached but not
    /// yet claimed.
    /// </summary>
    public Button[] claimButtons;
    public GameObject[] notificationObjs;
    public Animator animator;
    public GameObject[] checkObjs;
    public GameObject lastUnlockedObj;
    public GameObject nextGoalObj;

    public virtual float Refresh(TrophyRoadNode lastNode = null, bool lastUnlocked = false, bool nextGoal = false)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, 20, transform.localPosition.z);

        // InverseLerp clamps to the range 0 to 1. With the previous node at 100, this node at 200
        // and 150 trophies, the bar is 0.5; at 250 it is 1, and at 50 it is 0. The first node,
        // with no lastNode, starts from 0, and equal thresholds give 0.
        fillBar.fillAmount = Mathf.InverseLerp(lastNode == null ? 0 : lastNode.milestone.trophies, milestone.trophies, TrophyRoadManager.trophies);
        fillBarHigh.fillAmount = Mathf.InverseLerp(lastNode == null ? 0 : lastNode.milestone.trophies, milestone.trophies, TrophyRoadManager.highestTrophies);

        achievedObj.SetActive(milestone.HasBeenReached());
        // This reads achievedObj's own active flag, so it must run after the line above.
        unachievedObj.SetActive(!achievedObj.activeSelf);

        // The notifications and the animator's Ready flag below test this same condition.
        var ready = milestone.HasBeenReached() && !milestone.HasBeenClaimed();
        foreach (var b in claimButtons)
            b.interactable = ready;
        foreach (var n in notificationObjs)
            n.SetActive(milestone.HasBeenReached() && !milestone.HasBeenClaimed());
        animator.SetBool("Ready", milestone.HasBeenReached() && !milestone.HasBeenClaimed());

        foreach (var c in checkObjs)
            c.SetActive(milestone.HasBeenClaimed());

        lastUnlockedObj.SetActive(lastUnlocked);
        nextGoalObj.SetActive(nextGoal);

        // Returns the current-trophy fill, from 0 to 1, not the highest-trophy fill.
        return fillBar.fillAmount;
    }

    public void Update()
    {
       // This runs every frame. GetComponentsInChildren returns this object's Transform and those
       // of its active descendants. Each one with a Text is compared with fixed English labels
       // and, on an exact case-sensitive match, given the Chinese text beside that label.
       var components =  gameObject.transform.GetComponentsInChildren<Transform>();
       for (int i = 0; i < components.Length; i++)
       {
           var comp = components[i];
           if (comp.GetComponent<Text>() != null)
           {
               // Once replaced, a text no longer matches any label, so later checks and later
               // frames leave it alone. Any later write of one of these labels is replaced again
               // on the next frame.
               if (comp.GetComponent<Text>().text == "Prize Box")
               {
                   comp.GetComponent<Text>().text = "奖励箱";
               }

               // For example, a Text reading "Iron League: LVL 2" gets the string two blocks down.
               // Each league below follows the same three-level pattern.
               if (comp.GetComponent<Text>().text == "Iron League: LVL 1")
               {
                   comp.GetComponent<Text>().text = "黑铁联赛：等级1";
               }

               if (comp.GetComponent<Text>().text == "Iron League: LVL 2")
               {
                   comp.GetComponent<Text>().text = "黑铁联赛：等级2";
               }

               if (comp.GetComponent<Text>().text == "Iron League: LVL 3")
               {
                   comp.GetComponent<Text>().text = "黑铁联赛：等级3";
               }


               if (comp.GetComponent<Text>().text == "Bronze League: LVL 1")
               {
                   comp.GetComponent<Text>().text = "青铜联赛：等级1";
               }

               if (comp.GetComponent<Text>().text == "Bronze League: LVL 2")
               {
                   comp.GetComponent<Text>().text = "青铜联赛：等级2";
               }

               if (comp.GetComponent<Text>().text == "Bronze League: LVL 3")
               {
                   comp.GetComponent<Text>().text = "青铜联赛：等级3";
               }


               if (comp.GetComponent<Text>().text == "Copper League: LVL 1")
               {
                   comp.GetComponent<Text>().text = "白银联赛：等级1";
               }

               if (comp.GetComponent<Text>().text == "Copper League: LVL 2")
               {
                   comp.GetComponent<Text>().text = "白银联赛：等级2";
               }

               if (comp.GetComponent<Text>().text == "Copper League: LVL 3")
               {
                   comp.GetComponent<Text>().text = "白银联赛：等级3";
               }


               if (comp.GetComponent<Text>().text == "Silver League: LVL 1")
               {
                   comp.GetComponent<Text>().text = "黄金联赛：等级1";
               }

               if (comp.GetComponent<Text>().text == "Silver League: LVL 2")
               {
                   comp.GetComponent<Text>().text = "黄金联赛：等级2";
               }

               if (comp.GetComponent<Text>().text == "Silver League: LVL 3")
               {
                   comp.GetComponent<Text>().text = "黄金联赛：等级3";
               }


               if (comp.GetComponent<Text>().text == "Gold League: LVL 1")
               {
                   comp.GetComponent<Text>().text = "铂金联赛：等级1";
               }

               if (comp.GetComponent<Text>().text == "Gold League: LVL 2")
               {
                   comp.GetComponent<Text>().text = "铂金联赛：等级2";
               }

               if (comp.GetComponent<Text>().text == "Gold League: LVL 3")
               {
                   comp.GetComponent<Text>().text = "铂金联赛：等级3";
               }


               if (comp.GetComponent<Text>().text == "Ultra Gold League: LVL 1")
               {
                   comp.GetComponent<Text>().text = "钻石联赛：等级1";
               }

               if (comp.GetComponent<Text>().text == "Ultra Gold League: LVL 2")
               {
                   comp.GetComponent<Text>().text = "钻石联赛：等级2";
               }

               if (comp.GetComponent<Text>().text == "Ultra Gold League: LVL 3")
               {
                   comp.GetComponent<Text>().text = "钻石联赛：等级3";
               }


               if (comp.GetComponent<Text>().text == "Platinum League: LVL 1")
               {
                   comp.GetComponent<Text>().text = "星耀联赛：等级1";
               }

               if (comp.GetComponent<Text>().text == "Platinum League: LVL 2")
               {
                   comp.GetComponent<Text>().text = "星耀联赛：等级2";
               }

               if (comp.GetComponent<Text>().text == "Platinum League: LVL 3")
               {
                   comp.GetComponent<Text>().text = "星耀联赛：等级3";
               }


               // Last group: any text not listed exactly, such as one with a different level
               // number or extra spaces, stays as it is.
               if (comp.GetComponent<Text>().text == "Diamond League: LVL 1")
               {
                   comp.GetComponent<Text>().text = "王者联赛：等级1";
               }

               if (comp.GetComponent<Text>().text == "Diamond League: LVL 2")
               {
                   comp.GetComponent<Text>().text = "王者联赛：等级2";
               }

               if (comp.GetComponent<Text>().text == "Diamond League: LVL 3")
               {
                   comp.GetComponent<Text>().text = "王者联赛：等级3";
               }
           }
       }
    }

    public void TryClaim()
    {
        Util.LogFormat("Try claim {0}", milestone.name);

        SoundManager.PlayMenuSoundStatic(true);

        // Claim reports success through its return value. On failure the click sound has still
        // played and nothing else changes.
        if (milestone.Claim())
        {
            // GetComponentInParent searches this object and then its ancestors for the road menu.
            // That menu shows the confirmation for this milestone and is then refreshed.
            GetComponentInParent<MenuTrophyRoad>().ShowConfirmation(milestone);
            GetComponentInParent<MenuTrophyRoad>().Refresh();
        }
    }
}
