/*
 * Switches between two alternate scene objects. MakeChristmas turns xmasObj on and regularObj off,
 * and MakeRegular does the reverse. Either field may be left unassigned, in which case that object
 * is skipped.
 */
using UnityEngine;

public partial class ChristmasObject : MonoBehaviour
{
    public GameObject xmasObj;
    public GameObject regularObj;

    private void Start()
    {
    }

    public void MakeChristmas()
    {
        if (xmasObj != null)
        {
            xmasObj.SetActive(true);
        }
        if (regularObj != null)
        {
            regularObj.SetActive(false);
        }
    }

    public void MakeRegular()
    {
        if (xmasObj != null)
        {
            xmasObj.SetActive(false);
        }
        if (regularObj != null)
        {
            regularObj.SetActive(true);
        }
    }
}
