/*
 * Shows a sliding prompt inviting the player into a game. It picks text, colors and a name from
 * PromptInfo for one of three cases: a non-friend room, a friend's lobby invite, or a friend's
 * game. Prompt starts the slide-on animation and a 7-second timeout, and Update slides the prompt
 * back if it is still showing once that time has passed. Clear, End and Join tell the parent
 * JoinGamePromptController via DonePrompting. Join then goes to the death menu's PlayAgain, a
 * lobby join, or a direct network join.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class JoinGamePrompt : MonoBehaviour 
{
    private JoinGamePromptController.PromptInfo promptInfo;
    private float timeout;
    public GameObject[] hideObjs;
    public Text messageText;
    public Image buttonImage;
    public Text playerName;
    public Animator animator;
    public MenuMatchOverMP deathMenu;

    /// <summary>
    /// Three palettes built from 0..255 channel values divided by 255: the default set here, then
    /// the friend set, then the invite set.
    /// </summary>
    static Color textColor = new Color(167f / 255f, 120f / 255f, 120f / 255f);
    static Color buttonColor = new Color(1f, 198f / 255f, 49f / 255f);
    static Color outlineColor = new Color(108f / 255f, 0f, 0f);

    static Color textColor_friend = new Color(120f / 255f, 167f / 255f, 155f / 255f);
    static Color buttonColor_friend = new Color(39f / 255f, 203f / 255f, 121f / 255f);
    static Color outlineColor_friend = new Color(0f, 108f / 255f, 81f / 255f);

    static Color textColor_invite = new Color(167f / 255f, 163f / 255f, 120f / 255f);
    static Color buttonColor_invite = new Color(1f, 224f / 255f, 49f / 255f);
    static Color outlineColor_invite = new Color(108f / 255f, 91f / 255f, 0f);

    void Start()
    {
        
    }

    public void Prompt(JoinGamePromptController.PromptInfo info)
    {
        promptInfo = info;
        if (!info.friend)
        {
            messageText.text = Localizer.String("gr_162");
            messageText.color = textColor;
            messageText.GetComponent<Outline>().effectColor = outlineColor;
            buttonImage.color = buttonColor;
            // The name comes from the room's "creator" custom property, cast to string.
            playerName.text = (string)info.roomInfo.CustomProperties["creator"];
        }
        else
        {
            // A lobby id marks an invite and takes priority over the created flag.
            if(!string.IsNullOrEmpty(info.lobbyId))
            {
                messageText.text = Localizer.String("gr_287");
                messageText.color = textColor_invite;
                messageText.GetComponent<Outline>().effectColor = outlineColor_invite;
                buttonImage.color = buttonColor_invite;
                playerName.text = info.friendDisplayName;             
            }
            else 
            {
                if (info.created)
                {
                    messageText.text = Localizer.String("gr_162");
                }
                else
                {
                    messageText.text = Localizer.String("gr_263");
                }
                messageText.color = textColor_friend;
                messageText.GetComponent<Outline>().effectColor = outlineColor_friend;
                buttonImage.color = buttonColor_friend;
                playerName.text = info.friendDisplayName;
            }
        }
        animator.SetTrigger("NewGame");
        // Update checks this deadline every frame.
        timeout = Time.time + 7f;
    }

    public void Clear(string roomName)
    {
        // Clears only when the prompt belongs to the named room; the null checks allow prompts
        // without roomInfo.
        if (promptInfo != null && promptInfo.roomInfo != null && string.Equals(promptInfo.roomInfo.Name, roomName))
        {
            Clear();
        }
    }
    public void Clear()
    {
        animator.SetTrigger("QuickClear");
        // Disarms the timeout so Update does not also fire Reset after QuickClear.
        timeout = float.PositiveInfinity;
        GetComponentInParent<JoinGamePromptController>().DonePrompting();
    }
    public void End()
    {
        // Same bookkeeping as Clear, but without an animation trigger.
        timeout = float.PositiveInfinity;
        GetComponentInParent<JoinGamePromptController>().DonePrompting();
    }

    void Update()
    {
        if(Time.time >= timeout)
        {
            // Slides back only while still in a slide-on state; otherwise the timeout is just
            // disarmed.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("SideMessage_SlideOn")
                || animator.GetCurrentAnimatorStateInfo(0).IsName("BottomMessage_SlideOn"))
            {
                animator.SetTrigger("Reset");
            }
            timeout = float.PositiveInfinity;
        }
    }

    public void Dismiss()
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("SideMessage_SlideOn")
                || animator.GetCurrentAnimatorStateInfo(0).IsName("BottomMessage_SlideOn"))
        {
            animator.SetTrigger("Reset");
        }
    }

    public void Join()
    {        
        // Clear runs first so the controller is told the prompt is done before the join starts.
        Clear();

        foreach (GameObject obj in hideObjs)
        {
            obj.SetActive(false);
        }

        if(deathMenu != null)
        {
            // A death menu, when assigned, takes priority over both other join paths.
            deathMenu.PlayAgain(promptInfo == null || promptInfo.roomInfo == null ? null : promptInfo.roomInfo.name, promptInfo.friend);
        }
		else if (!string.IsNullOrEmpty (promptInfo.lobbyId)) 
		{
            LobbyManager.Instance ().TryGameLobby(promptInfo.lobbyId, true);
		} 
		else 
		{
            SoundManager.PlaySound2D(GameSound.Menu_TitleSound);
			// Passes an empty room name when the prompt has no roomInfo.
			NetworkManagerTorrinex.Instance().JoinGame(promptInfo == null || promptInfo.roomInfo == null ? string.Empty : promptInfo.roomInfo.name, false, promptInfo.friend, null);
		}
    }
}
