/*
 * Keeps the player's display name in one place. SetupName loads the saved name, and every name,
 * whether loaded, typed or taken from a Social login, goes through OnValueEntered, which filters
 * it and writes it to PlayerPrefs, the field and Photon.
 */
using System.Collections;
using Crosstales.BadWord;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public partial class PlayerNameSetter : MonoBehaviour
{
    // Scene data: the name field and its character limit (16 is my figure; "Player NNN" fits). Unity's unset
    // limit is 0, which made SetupName drop every saved name for a new random one at each start.
    public InputField inputField = NameField(16);
    public string[] badWordSources;

    static InputField NameField(int characterLimit)
    {
        InputField field = SceneObjects.Blank<InputField>("inputField", 1)[0];
        field.characterLimit = characterLimit;
        return field;
    }
    public void OnEnable()
    {
        SetupName();
    }

    public void SetupName()
    {
        // isActiveAndEnabled is checked because Unity won't start a coroutine on an inactive
        // object. The saved name below is applied at once, so a login name may replace it a few
        // frames later.
        if (!PlayerPrefs.HasKey("setPlayerName") && isActiveAndEnabled)
            StartCoroutine(WaitForAuthentication());

        // GetString returns an empty string when no name is saved yet.
        var savedName = PlayerPrefs.GetString("playerName");

        if (savedName.Length > inputField.characterLimit)
            savedName = GameController.RandomName();

        OnValueEntered(savedName);
    }

    private IEnumerator WaitForAuthentication()
    {
        // Gives the login five seconds of game time, checked once a frame.
        var timeout = Time.time + 5f;

        while ((Social.Active == null || Social.Active.localUser == null || !Social.Active.localUser.authenticated) && Time.time < timeout)
            yield return null;

        // The loop also ends on timeout, so authentication is tested again. A user whose id is
        // "1000" or whose name is "Lerpz" is skipped, and the saved name stays.
        if (!(Social.Active == null || Social.Active.localUser == null || !Social.Active.localUser.authenticated))
            if (!string.Equals(Social.Active.localUser.id, "1000"))
                if (!string.Equals(Social.Active.localUser.userName, "Lerpz"))
                {
                    PlayerPrefs.SetString("playerName", Social.Active.localUser.userName);
                    // This flag stops later SetupName calls from starting the wait again.
                    PlayerPrefs.SetInt("setPlayerName", 1);

                    OnValueEntered(PlayerPrefs.GetString("playerName"));
                }
    }

    public void OnValueEntered(string name)
    {
        name = MultiManager.ReplaceAll(name, ManagerMask.BadWord, badWordSources);
        name = MultiManager.ReplaceAll(name, ManagerMask.BadWord, badWordSources);
        name = MultiManager.ReplaceAll(name, ManagerMask.BadWord, badWordSources);

        //remove color tags
        for (var i = 0; i < 3; i++)
        {
            // Each tag opening loses its name, so "<b>Bob</b>" becomes "<>Bob<>" and "<color=red>"
            // becomes "<=red>", which rich text doesn't read as a tag. Replace is case-sensitive,
            // so only these lowercase forms change.
            name = name.Replace("<color", "<");
            name = name.Replace("</color>", "<>");

            name = name.Replace("<size", "<");
            name = name.Replace("</size>", "<>");

            name = name.Replace("<b>", "<>");
            name = name.Replace("</b>", "<>");

            name = name.Replace("<i>", "<>");
            name = name.Replace("</i>", "<>");
        }

        // giving default name in case we are left empty
        if (name.Replace(" ", string.Empty) == string.Empty)
            name = GameController.RandomName();

        // The filtered name, not the typed one, is what the field shows and what Photon and
        // PlayerPrefs receive.
        PlayerPrefs.SetString("playerName", name);
        inputField.text = name;
        PhotonNetwork.playerName = name;

        if (NetworkManagerTorrinex.Instance() != null)
            NetworkManagerTorrinex.Instance().UpdateStatus();
    }
}
