/*
 * Switches between four event tabs. Each tab's array holds at least three objects: elements 0 and
 * 1 are shown when the tab is active, and element 2 when it is not. Start groups the arrays and
 * opens tab 0.
 */
using UnityEngine;

public partial class EventButtonToggle : MonoBehaviour
{
	private GameObject[][] menuTabs;
	public UnityEngine.GameObject[] solos;
	public UnityEngine.GameObject[] duos;
	public UnityEngine.GameObject[] squads;
	public UnityEngine.GameObject[] special;

	void Start()
    {
		// menuTabs exists only after Start, so a call to CheckEventType before then would find it
		// null.
		menuTabs = new GameObject[4][];

		menuTabs[0] = solos;
		menuTabs[1] = duos;
		menuTabs[2] = squads;
		menuTabs[3] = special;

		CheckEventType(0);
	}
    public void CheckEventType(int tabState)
	{

		// For tab n, group n shows elements 0 and 1 and hides element 2, and every other group
		// does the reverse. For example, tabState 2 turns on squads[0] and squads[1] and element 2
		// of the other groups. Values outside 0 to 3 change nothing.
		if(tabState == 0)
        {
			for (int i = 0; i <= menuTabs.Length; i++)
			{      
				for (int y = 0; y < menuTabs.Length; y++)
                {
					if(y == 0)
                    {
						menuTabs[y][0].SetActive(true);
						menuTabs[y][1].SetActive(true);
						menuTabs[y][2].SetActive(false);
					}
                    else
                    {
						menuTabs[y][0].SetActive(false);
						menuTabs[y][1].SetActive(false);
						menuTabs[y][2].SetActive(true);
					}

                }
			}
		}
		// The three blocks below repeat the same pattern for tabs 1, 2 and 3.
		if (tabState == 1)
		{
			for (int i = 0; i <= menuTabs.Length; i++)
			{
				for (int y = 0; y < menuTabs.Length; y++)
				{
					if (y == 1)
					{
						menuTabs[y][0].SetActive(true);
						menuTabs[y][1].SetActive(true);
						menuTabs[y][2].SetActive(false);
					}
                    else
                    {
						menuTabs[y][0].SetActive(false);
						menuTabs[y][1].SetActive(false);
						menuTabs[y][2].SetActive(true);
					}
				}
			}
		}
		if (tabState == 2)
		{
			for (int i = 0; i <= menuTabs.Length; i++)
			{
				for (int y = 0; y < menuTabs.Length; y++)
				{
					if (y == 2)
					{
						menuTabs[y][0].SetActive(true);
						menuTabs[y][1].SetActive(true);
						menuTabs[y][2].SetActive(false);
					}
                    else
                    {
						menuTabs[y][0].SetActive(false);
						menuTabs[y][1].SetActive(false);
						menuTabs[y][2].SetActive(true);
					}
				}
			}
		}
		if (tabState == 3)
		{
			for (int i = 0; i <= menuTabs.Length; i++)
			{
				for (int y = 0; y < menuTabs.Length; y++)
				{
					if (y == 3)
					{
						menuTabs[y][0].SetActive(true);
						menuTabs[y][1].SetActive(true);
						menuTabs[y][2].SetActive(false);
					}
                    else
                    {
						menuTabs[y][0].SetActive(false);
						menuTabs[y][1].SetActive(false);
						menuTabs[y][2].SetActive(true);
					}
					
				}
			}
		}
	}
}
