/*
 * Handles the back button by calling the Android activity's initExit method. It then clears
 * Purchaser.GGIsReward and calls the activity's GGinit method, but only when Purchaser.GGInt is
 * "1", "2" or "3".
 */
using UnityEngine;

public class QuitBack : BackButton
{
	public override void Press()
	{
		Debug.Log("退出2");
		this.ExitAnd();
		this.ExitAD();
	}

	public void ExitAnd()
	{
		// The activity is reached through UnityPlayer's static currentActivity field; the empty
		// object array passes no arguments.
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
		androidJavaObject.Call("initExit", new object[0]);
	}

	public void androidGGinit()
	{
		Purchaser.GGIsReward = false;
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
		androidJavaObject.Call("GGinit", new object[0]);
	}

	public void ExitAD()
	{
		Debug.Log("此处游戏结算界面弹出");
		bool flag = Purchaser.GGInt == "1" || Purchaser.GGInt == "2" || Purchaser.GGInt == "3";
		if (flag)
		{
			this.androidGGinit();
		}
	}
}
