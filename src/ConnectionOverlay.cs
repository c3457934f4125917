/*
 * Drives a persistent overlay of connection prompts reached through Instance(). Each Show method
 * turns on the canvas with one prompt and hides the failsafe button. HideAll hides the canvas and
 * every prompt and shows the failsafe button again, and the close handlers end in HideAll.
 * BattleReadyAD counts calls in PlayerPrefs and, depending on Purchaser.GGInt, sometimes calls
 * androidGGinit, which invokes GGinit on the current Android activity.
 */
using UnityEngine;

public partial class ConnectionOverlay : MonoBehaviour {
	public static ConnectionOverlay _instance;
	public GameObject canvas;
	public GameObject connectivityPrompt;
	public GameObject joinFailPrompt;
	public UnityEngine.UI.Text joinFailText;
	public GameObject loadingPrompt;
	public GameObject connectingPrompt;
	public GameObject failsafeButton;


	void Awake () {
		DontDestroyOnLoad(gameObject);
		_instance = this;
	}

    void Update1()
    {
        NetworkManagerTorrinex.Instance().EnterOfflineMode(false);
    }
	
	public static ConnectionOverlay Instance() {
		return _instance;
	}

	public void HideAll() {
		canvas.SetActive(false);
		connectivityPrompt.SetActive(false);
		joinFailPrompt.SetActive(false);
		loadingPrompt.SetActive(false);
		connectingPrompt.SetActive(false);
		failsafeButton.SetActive(true);
		Debug.Log("标识10");
	}

	/// <summary>
	/// Resets Purchaser.GGIsReward before calling into the activity. This goes through the Android
	/// Java bridge, so it works only in an Android player.
	/// </summary>
	public void androidGGinit()
	{
		Purchaser.GGIsReward= false;
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		jo.Call("GGinit", new object[] {});
	}
	//广告累积次数触发
	public void  BattleReadyAD()
	{
		Debug.Log("此处战斗准备界面弹出");
		// With "1" the wZhunBei counter cycles 0, 1, 2, and the call fires only when the stored
		// value is 2, which then resets to 0. That makes one call in three.
		if(Purchaser.GGInt =="1" )//战斗界面弹出测试
		{
			if(PlayerPrefs.GetInt("wZhunBei",0)==0)
			{
				PlayerPrefs.SetInt("wZhunBei",1);
			}
			else if(PlayerPrefs.GetInt("wZhunBei",0)==1)
			{
				PlayerPrefs.SetInt("wZhunBei",2);

			}
			else if(PlayerPrefs.GetInt("wZhunBei",0)==2)
			{
				androidGGinit() ;
				PlayerPrefs.SetInt("wZhunBei",0);
			}
		}
		// With "2" the wZhuJieMian counter alternates, so every second call fires. With "3" every
		// call fires, and other values do nothing. The counters persist between sessions through
		// PlayerPrefs.
		if(Purchaser.GGInt =="2" )//战斗界面弹出测试
		{
			if(PlayerPrefs.GetInt("wZhuJieMian",0)==0)
			{
				PlayerPrefs.SetInt("wZhuJieMian",1);
			}
			else if(PlayerPrefs.GetInt("wZhuJieMian",0)==1)
			{
				androidGGinit();
				PlayerPrefs.SetInt("wZhuJieMian",0);
			}

		}
		if(Purchaser.GGInt =="3" )//战斗界面弹出测试
		{
			androidGGinit() ;

		}

	}

	public void ShowConnectivityPrompt() {
		connectivityPrompt.SetActive(true);
		joinFailPrompt.SetActive(false);
		connectingPrompt.SetActive(false);
		loadingPrompt.SetActive(false);
		canvas.SetActive(true);
		failsafeButton.SetActive(false);
		Debug.Log("标识11");
	}

	public void ShowJoinFailPrompt(int code) {
		connectivityPrompt.SetActive(false);
		joinFailPrompt.SetActive(true);
		// The join error code is passed to the localizer, which builds the message text.
		joinFailText.text = string.Format(Localizer.String("gr_171", false, code.ToString()));
		connectingPrompt.SetActive(false);
		loadingPrompt.SetActive(false);
		canvas.SetActive(true);
		failsafeButton.SetActive(false);
		Debug.Log("标识12");
	}

	public void ShowJoinFriendFailPrompt() {
		connectivityPrompt.SetActive(false);
		joinFailPrompt.SetActive(true);
		joinFailText.text = string.Format(Localizer.String("gr_264", false));
		connectingPrompt.SetActive(false);
		loadingPrompt.SetActive(false);
		canvas.SetActive(true);
		failsafeButton.SetActive(false);
		Debug.Log("标识13");
	}

	public void ShowConnectingPrompt() {
		connectivityPrompt.SetActive(false);
		joinFailPrompt.SetActive(false);
		connectingPrompt.SetActive(true);
		loadingPrompt.SetActive(false);
		canvas.SetActive(true);
		failsafeButton.SetActive(false);
		Debug.Log("标识14");
	}

	public void ShowLoadingPrompt() {
		connectivityPrompt.SetActive(false);
		joinFailPrompt.SetActive(false);
		connectingPrompt.SetActive(false);
		loadingPrompt.SetActive(true);
		canvas.SetActive(true);
		failsafeButton.SetActive(false);
		Debug.Log("标识15");
	}

	/// <summary>
	/// Unless the game is already offline, ToggleOnline is called on the start menu before the
	/// overlay hides.
	/// </summary>
	public void OnConnectivityPromptClosed() {
		if (!NetworkManagerTorrinex.IsInOfflineMode()) {
			MenuStart.Instance.ToggleOnline();
		}
		HideAll();
	}

	public void OnJoinFailPromptClosed() {
		HideAll();
	}

	public void OnConnectingPromptClosed() {
		HideAll();
	}
}
