/*
 * Runs the character-select panel: it shows a character's localized name and either a battle
 * button or its unlock buttons, and handles presses on those buttons. UpdateButtonUI stores the
 * current entry, hides every control and writes the padded name. charName then swaps that name for
 * a localized label. Next, either the battle button appears or ChangeBtuttonUI reads the label
 * back to pick a gem price. ButtonPressed matches the same label to the same prices and spends
 * gems through ButtonPressedGems. A second path, UpdateButtonUI1 with ButtonPressed1, works from
 * the entry's unlock definitions, and WatchedRewardedAd continues its video case using the
 * definition ButtonPressed1 stored.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class CharacterSelectButtons : MonoBehaviour
{
    /// <summary>
    /// Character the panel currently shows. It is replaced only when an update method receives a
    /// non-null entry, and every press handler reads it, so an update must run before any press.
    /// </summary>
    private CharacterWheel.CharacterEntry curCharacterEntry;
    /// <summary>
    /// Unlock definition picked by the most recent ButtonPressed1 call. WatchedRewardedAd reads its
    /// count, so that call has to come first.
    /// </summary>
    private Head.UnlockDefinition def;
    /// <summary>
    /// Displays the name and also serves as the lookup key. ChangeBtuttonUI and ButtonPressed
    /// compare its text with the labels charName writes, so a changed label must be changed in all
    /// three methods.
    /// </summary>
    public Text nameText;
    // Scene data: the two unlock button slots and their icons.
    public Text[] buttonTexts = SceneObjects.Blank<Text>("buttonText", 2);
    public Image[] buttonImages = SceneObjects.Blank<Image>("buttonImage", 2);
    public GameObject[] buttons = SceneObjects.Blank("button", 2);
    /// <summary>
    /// Shown only for an unlocked character; every refresh hides it first.
    /// </summary>
    public GameObject battleButton;
    /// <summary>
    /// Shown by UpdateButtonUI1 for a VIP definition in place of the normal slot.
    /// </summary>
    public GameObject diamondButton;
    /// <summary>
    /// Per-slot marker icons whose index matches the button slot; UpdateButtonUI1 turns on the one
    /// that fits the unlock type.
    /// </summary>
    public GameObject[] gemImages = SceneObjects.Blank("gemImage", 2);
    public GameObject[] vidImages = SceneObjects.Blank("vidImage", 2);
    public GameObject[] trophyImages = SceneObjects.Blank("trophyImage", 2);
    /// <summary>
    /// Slot icon for real-money, pack and social unlock types in UpdateButtonUI1.
    /// </summary>
    public Sprite moneySprite;
    /// <summary>
    /// Used for gem slots and also for video-progress slots.
    /// </summary>
    public Sprite gemSprite;
    /// <summary>
    /// Popups opened by ButtonPressed1 for the Instagram, YouTube and share unlock types.
    /// </summary>
    public GameObject instaSubWindow;
    public GameObject youtubeWindow;
    public GameObject sharesWindow;


    /// <summary>
    /// Walks this object and its descendants, hides the ones named ShareButton and OnlineButton,
    /// and replaces either of two specific label texts with one shared text, logging every
    /// transform and text it visits.
    /// </summary>
    void Update1()
    {
        // GetComponentsInChildren includes this transform itself and skips inactive objects by
        // default, so hidden children are left untouched.
        Transform[] res = transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < res.Length; i++)
        {
            Debug.Log("角色信息"+res[i]+i);
            if (res[i].name == "ShareButton")
            {
                res[i].gameObject.SetActive(false);
            }
            if (res[i].name == "OnlineButton")
            {
                res[i].gameObject.SetActive(false);
            }
            if(res[i].GetComponent<UnityEngine.UI.Text>() != null)
            {
                Debug.Log("文本"+res[i].GetComponent<UnityEngine.UI.Text>().text);
                // Both checks read the current text; after one rewrite the other no longer
                // matches, so their order does not matter.
                if(res[i].GetComponent<UnityEngine.UI.Text>().text== "在线统计")
                {
                    res[i].GetComponent<UnityEngine.UI.Text>().text = "统计";
                }
                if (res[i].GetComponent<UnityEngine.UI.Text>().text == "离线统计")
                {
                    res[i].GetComponent<UnityEngine.UI.Text>().text = "统计";
                }
            }    
        }
    }

    /// <summary>
    /// Replaces the padded English name with a padded localized label and writes it to nameText.
    /// The input must carry the same four spaces on each side that the update methods add, or no
    /// check matches and the default label is written.
    /// </summary>
    public void charName(string charname)
    {
        Debug.Log("名字"+charname);
        // Default label when nothing matches; ChangeBtuttonUI and ButtonPressed have no price for
        // it, so such a character gets no unlock button and a press does nothing.
        string label ="角色";
        // Each check is a separate if, not an else-if, so every one is tested and the last match
        // decides the label.
        if (charname == "    Skully    ")
        {
            label = "    骷髅战士    ";
        }
        if (charname == "    Stacy    ")
        {
            label = "    心理医生    ";
        }
        if (charname == "    El Diablo Verde    ")
        {
            label = "    破坏者    ";
        }
        if (charname == "    Major Vis    ")
        {
            label = "    惊奇队    ";
        }
        if (charname == "    Dwayne    ")
        {
            label = "    德韦恩    ";
        }
        if (charname == "    Lemon    ")
        {
            label = "    独眼龙    ";
        }
        if (charname == "    Janice    ")
        {
            label = "    白发女    ";
        }
        if (charname == "    Sir Otto    ")
        {
            label = "    魔术师    ";
        }
        if (charname == "    Cymarosa    ")
        {
            label = "    艺术家    ";
        }
        if (charname == "    Pyro    ")
        {
            label = "    神隐者    ";
        }
        if (charname == "    Grimesse    ")
        {
            label = "    嘻哈    ";
        }
        if (charname == "    Wyatt    ")
        {
            label = "    沉默者    ";
        }
        if (charname == "    Jane    ")
        {
            label = "    警长    ";
        }
        if (charname == "    Mufabulosa    ")
        {
            label = "    迷失者    ";
        }
        if (charname == "    Mufabulosa    ")
        {
            label = "    机械人    ";
        }
        if (charname == "    Jim    ")
        {
            label = "    迷失者    ";
        }
        if (charname == "    Invidia    ")
        {
            label = "    舞蹈家    ";
        }
        if (charname == "    Vic    ")
        {
            label = "    维克托    ";
        }
        if (charname == "    C3L1NA    ")
        {
            label = "    变种人    ";
        }
        if (charname == "    Stienmann    ")
        {
            label = "    斯坦曼龙    ";
        }
        if (charname == "    Jetjockey    ")
        {
            label = "    喷射骑士    ";
        }
        if (charname == "    Plague    ")
        {
            label = "    暗黑龙    ";
        }
        if (charname == "    Jem    ")
        {
            label = "    杰姆    ";
        }
        if (charname == "    Survivor    ")
        {
            label = "    幸存者    ";
        }
        if (charname == "    Kitten Fluffy Hugs    ")
        {
            label = "    粉红猫咪    ";
        }
        if (charname == "    Churchill    ")
        {
            label = "    小金刚    ";
        }
        if (charname == "    Chuck    ")
        {
            label = "    查克    ";
        }
        if (charname == "    Narcissa    ")
        {
            label = "    红发魔女    ";
        }
        if (charname == "    Maverick    ")
        {
            label = "    西部牛仔    ";
        }
        if (charname == "    Rosco    ")
        {
            label = "    青蛙龙    ";
        }
        if (charname == "    Francine    ")
        {
            label = "    弗朗辛    ";
        }
        if (charname == "    Puggy Huggins    ")
        {
            label = "    顽皮小狗    ";
        }
        if (charname == "    Gonchy    ")
        {
            label = "    潜水员    ";
        }
        if (charname == "    Castaway    ")
        {
            label = "    流浪汉    ";
        }
        if (charname == "    Francine    ")
        {
            label = "    弗朗辛    ";
        }
        if (charname == "    Sgt Pepper    ")
        {
            label = "    中士    ";
        }
        if (charname == "    Herb    ")
        {
            label = "    赫本    ";
        }
        if (charname == "    Amber    ")
        {
            label = "    嘻哈哥    ";
        }
        if (charname == "    Doom Glove    ")
        {
            label = "    末日手套    ";
        }
        if (charname == "    Raggenbone    ")
        {
            label = "    拉吉    ";
        }
        if (charname == "    Sophia    ")
        {
            label = "    索菲娅    ";
        }
        if (charname == "    Savage    ")
        {
            label = "    萨维吉    ";
        }
        if (charname == "    Warrior    ")
        {
            label = "    酋长    ";
        }
        if (charname == "    Beth    ")
        {
            label = "    贝丝    ";
        }
        if (charname == "    Koman    ")
        {
            label = "    科曼    ";
        }
        // Always overwrites nameText, including with the default, so the English name never stays
        // on screen.
        nameText.text = label;
    }

    /// <summary>
    /// Builds the unlock slots from the entry's own unlock definitions rather than from the fixed
    /// label table. A null argument keeps the stored entry, so the first call must pass one.
    /// </summary>
    public void UpdateButtonUI1(CharacterWheel.CharacterEntry characterEntry)
    {
        if (characterEntry != null)
            curCharacterEntry = characterEntry;

        // Reset every control so nothing left over from the previous character remains visible.
        battleButton.SetActive(false);
        buttons[0].SetActive(false);
        buttons[1].SetActive(false);
        gemImages[0].SetActive(false);
        gemImages[1].SetActive(false);
        vidImages[0].SetActive(false);
        vidImages[1].SetActive(false);
        diamondButton.SetActive(false);
        trophyImages[0].SetActive(false);
        trophyImages[1].SetActive(false);

        // Fill in the character's name
        nameText.text = string.Format("    {0}    ", curCharacterEntry.head.charName);

        charName(nameText.text);

        // If the character is unlocked at this point, show the battle button and finish
        if (curCharacterEntry.IsUnlocked()) //If Unlocked
        {
            battleButton.SetActive(true);
            return;
        }

        // Runs in step with the definition index, so definition 0 fills slot 0 and definition 1
        // fills slot 1.
        int lockIndex = 0; // 0, 1

        Head.UnlockDefinition unlockDef;
        Head.UnlockDefinition[] unlockDefinitions = curCharacterEntry.GetUnlockDefinitions();
        for (int i = 0; i < unlockDefinitions.Length; i++, lockIndex++)
        {
            unlockDef = unlockDefinitions[i];
            // Only two slots exist; definitions after the second are ignored.
            if (lockIndex > 1)
                break;

            // The slot is shown before its type is known; the VIP case hides it again and shows
            // the diamond button instead.
            buttons[lockIndex].SetActive(true);
            switch (unlockDef.unlockType)
            {
                case Head.UnlockType.IAP_SINGLE:
                    buttonImages[lockIndex].sprite = moneySprite;
                    // Price text comes from the store, looked up by the definition's product
                    // identifier.
                    buttonTexts[lockIndex].text = Purchaser.Instance().GetPrice(unlockDef.identifier);
                    break;
                case Head.UnlockType.GEMS:
                    buttonImages[lockIndex].sprite = gemSprite;
                    buttonTexts[lockIndex].text = unlockDef.count.ToString();
                    gemImages[lockIndex].SetActive(true);
                    break;
                // The slot keeps whatever sprite it already had; only the count and the trophy
                // icon change.
                case Head.UnlockType.LEAGUE:
                    buttonTexts[lockIndex].text = unlockDef.count.ToString();
                    trophyImages[lockIndex].SetActive(true);
                    break;
                case Head.UnlockType.VIP:
                    diamondButton.SetActive(true);
                    buttons[lockIndex].SetActive(false);
                    break;
                case Head.UnlockType.VIDEOS_WATCHED:
                    // The video counter is one PlayerPrefs key shared by every character, so
                    // earlier views can already meet this count. In that case the character is
                    // unlocked during display and the method returns before any later definition
                    // is shown.
                    if (PlayerPrefs.GetInt("vidUnlock", 0) >= unlockDef.count)
                    {
                        curCharacterEntry.TryUnlockByCount(Head.UnlockType.VIDEOS_WATCHED, unlockDef.count);
                        curCharacterEntry.Focus(false);
                        battleButton.SetActive(true);
                        
                        return;
                    }
                    
                    buttonImages[lockIndex].sprite = gemSprite;
                    // Shows progress as watched/needed; for example, 2 views toward a count of 5
                    // gives "2/5".
                    buttonTexts[lockIndex].text = PlayerPrefs.GetInt("vidUnlock", 0).ToString() + "/" + unlockDef.count.ToString();
                    vidImages[lockIndex].SetActive(true);
                    break;
                case Head.UnlockType.SHARES:
                case Head.UnlockType.FOLLOW_INSTA:
                case Head.UnlockType.FOLLOW_FACEBOOK:
                case Head.UnlockType.SUBSCRIBE_YOUTUBE:
                    buttonImages[lockIndex].sprite = moneySprite;
                    buttonTexts[lockIndex].text = Localizer.String("gr_11");

                    // Only the SHARES type is hidden when server settings forbid sharing; the
                    // other social types stay visible.
                    if (!ServerSideSettings.CurrentSettings().AllowSharing() && unlockDef.unlockType == Head.UnlockType.SHARES)
                    {
                        // Disable sharing for people from problematic states.
                        buttons[lockIndex].SetActive(false);
                    }

                    break;
                case Head.UnlockType.IAP_PACK:
                    buttonImages[lockIndex].sprite = moneySprite;
                    buttonTexts[lockIndex].text = Localizer.String("gr_4");
                    break;
            }
        }
    }


    /// <summary>
    /// Main refresh for the panel. A null argument reuses the stored entry, so the first call must
    /// pass one, or reading curCharacterEntry throws.
    /// </summary>
    public void UpdateButtonUI(CharacterWheel.CharacterEntry characterEntry)
    {
        if (characterEntry != null)
            curCharacterEntry = characterEntry;

        // Hide everything first, so a control shown for the previous character cannot stay visible
        // for this one.
        battleButton.SetActive(false);
        buttons[0].SetActive(false);
        buttons[1].SetActive(false);
        gemImages[0].SetActive(false);
        gemImages[1].SetActive(false);
        vidImages[0].SetActive(false);
        vidImages[1].SetActive(false);
        diamondButton.SetActive(false);
        trophyImages[0].SetActive(false);
        trophyImages[1].SetActive(false);

        // Fill in the character's name
        nameText.text = string.Format("    {0}    ", curCharacterEntry.head.charName);

        // Must run before ChangeBtuttonUI, which matches on the label this call writes into
        // nameText.
        charName(nameText.text);

        // If the character is unlocked at this point, show the battle button and finish
        if (curCharacterEntry.IsUnlocked()) //If Unlocked
        {
            battleButton.SetActive(true);
            return;
        }
        // A locked character gets its gem price from the label table; a label missing from the
        // table leaves both slots hidden.
        ChangeBtuttonUI();
    }

    /// <summary>
    /// Brings up the first button slot as a gem purchase; the caller writes the price into its text.
    /// </summary>
    public void Button1()
    {
        // Only slot 0 is touched; slot 1 stays hidden from the reset in UpdateButtonUI.
        buttons[0].SetActive(true);
        buttonImages[0].sprite = gemSprite;
        gemImages[0].SetActive(true);
    }

    /// <summary>
    /// Maps the localized label in nameText to a gem price and shows it on slot 0; for example,
    /// Koman's label gives "100". Each price here must equal the one ButtonPressed charges for the
    /// same label, or the player pays a different amount than displayed.
    /// </summary>
    public void  ChangeBtuttonUI()
    {
        string nameLabel = nameText.text;
        // Labels are compared with their padding, exactly as charName writes them.
        if (nameLabel== "    科曼    ")
        {
            Button1();
            buttonTexts[0].text = "100";
        }
        else if (nameLabel== "    贝丝    ")
        {
            Button1();
            buttonTexts[0].text = "50";
        }
        else if (nameLabel== "    索菲娅    ")
        {
            Button1();
            buttonTexts[0].text = "150";
        }
        else if (nameLabel== "    拉吉    ")
        {
            Button1();
            buttonTexts[0].text = "200";
        }
        else if (nameLabel== "    末日手套    ")
        {
            Button1();
            buttonTexts[0].text = "300";
        }
        else if (nameLabel== "    嘻哈哥    ")
        {
            Button1();
            buttonTexts[0].text = "100";
        }
        else if (nameLabel== "    赫本    ")
        {
            Button1();
            buttonTexts[0].text = "300";
        }
        else if (nameLabel== "    中士    ")
        {
            Button1();
            buttonTexts[0].text = "300";
        }
        else if (nameLabel== "    流浪汉    ")
        {
            Button1();
            buttonTexts[0].text = "300";
        }
        else if (nameLabel== "    潜水员    ")
        {
            Button1();
            buttonTexts[0].text = "400";
        }
        else if (nameLabel== "    顽皮小狗    ")
        {
            Button1();
            buttonTexts[0].text = "400";
        }
        else if (nameLabel== "    弗朗辛    ")
        {
            Button1();
            buttonTexts[0].text = "500";
        }
        else if (nameLabel== "    青蛙龙    ")
        {
            Button1();
            buttonTexts[0].text = "500";
        }
        else if (nameLabel== "    西部牛仔    ")
        {
            Button1();
            buttonTexts[0].text = "500";
        }
        else if (nameLabel== "    红发魔女    ")
        {
            Button1();
            buttonTexts[0].text = "500";
        }
        else if (nameLabel== "    查克    ")
        {
            Button1();
            buttonTexts[0].text = "500";
        }
        else if (nameLabel== "    小金刚    ")
        {
            Button1();
            buttonTexts[0].text = "500";
        }
        else if (nameLabel== "    粉红猫咪    ")
        {
            Button1();
            buttonTexts[0].text = "500";
        }
        else if (nameLabel== "    幸存者    ")
        {
            Button1();
            buttonTexts[0].text = "500";
        }
        else if (nameLabel== "    杰姆    ")
        {
            Button1();
            buttonTexts[0].text = "500";
        }
        else if (nameLabel== "    暗黑龙    ")
        {
            Button1();
            buttonTexts[0].text = "500";
        }
        else if (nameLabel== "    喷射骑士    ")
        {
            Button1();
            buttonTexts[0].text = "500";
        }
        else if (nameLabel== "    斯坦曼龙    ")
        {
            Button1();
            buttonTexts[0].text = "500";
        }
        else if (nameLabel== "    变种人    ")
        {
            Button1();
            buttonTexts[0].text = "500";
        }
        else if (nameLabel== "    维克托    ")
        {
            Button1();
            buttonTexts[0].text = "500";
        }
        else if (nameLabel== "    舞蹈家    ")
        {
            Button1();
            buttonTexts[0].text = "750";
        }
        else if (nameLabel== "    机械人    ")
        {
            Button1();
            buttonTexts[0].text = "750";
        }
        else if (nameLabel== "    迷失者    ")
        {
            Button1();
            buttonTexts[0].text = "750";
        }
        else if (nameLabel== "    警长    ")
        {
            Button1();
            buttonTexts[0].text = "750";
        }
        else if (nameLabel== "    沉默者    ")
        {
            Button1();
            buttonTexts[0].text = "750";
        }
        else if (nameLabel== "    嘻哈    ")
        {
            Button1();
            buttonTexts[0].text = "750";
        }
        else if (nameLabel== "    神隐者    ")
        {
            Button1();
            buttonTexts[0].text = "1000";
        }
        else if (nameLabel== "    艺术家    ")
        {
            Button1();
            buttonTexts[0].text = "1000";
        }
        else if (nameLabel== "    魔术师    ")
        {
            Button1();
            buttonTexts[0].text = "1000";
        }
        else if (nameLabel== "    白发女    ")
        {
            Button1();
            buttonTexts[0].text = "1000";
        }
        else if (nameLabel== "    独眼龙    ")
        {
            Button1();
            buttonTexts[0].text = "1000";
        }
        else if (nameLabel== "    德韦恩    ")
        {
            Button1();
            buttonTexts[0].text = "1000";
        }
        else if (nameLabel== "    惊奇队    ")
        {
            Button1();
            buttonTexts[0].text = "1000";
        }
        else if (nameLabel== "    破坏者    ")
        {
            Button1();
            buttonTexts[0].text = "1000";
        }
        else if (nameLabel== "    心理医生    ")
        {
            Button1();
            buttonTexts[0].text = "1000";
        }
        else if (nameLabel== "    骷髅战士    ")
        {
            Button1();
            buttonTexts[0].text = "1000";
        }
    }
    

    /// <summary>
    /// Handles a press on slot indx as the counterpart of UpdateButtonUI1. indx must be a valid
    /// index into the entry's unlock definitions, or the array access throws. The chosen definition
    /// is kept in def for WatchedRewardedAd.
    /// </summary>
    public void ButtonPressed1(int indx)
    {
        def = curCharacterEntry.GetUnlockDefinitions()[indx];

        switch (def.unlockType)
        {
            case Head.UnlockType.IAP_SINGLE:
                Purchaser.Instance().BuyProductID(def.identifier);
                break;
            case Head.UnlockType.GEMS:
                // With enough gems, the amount is deducted by passing a negative count, the
                // character is unlocked, and the panel, currency display and save are all
                // refreshed. With too few, the coin store opens and nothing is spent.
                if (GameController.numGems >= def.count)
                {
                    GameController.GetGems(-def.count);
                    curCharacterEntry.TryUnlockByCount(def.unlockType, def.count);
                    curCharacterEntry.Focus(false);
                    UpdateButtonUI(curCharacterEntry);
                    CurrencyUI.Instance().UpdateUI();
                    GameController.Save();
                    SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing);
                    FacebookTorrinex.Instance().LogUnlockedCharacter();
                }
                else
                {
                    Purchaser.Instance().ShowCoins();
                }
                break;
            case Head.UnlockType.LEAGUE:
                // Opens the trophy road at the definition's count rounded to a whole number, then
                // triggers the MenuSwitchButton on this same object, which must be present.
                MenuTrophyRoad.SetStartLocation(Mathf.RoundToInt(def.count));
                GetComponent<MenuSwitchButton>().OnClick();
                break;
            case Head.UnlockType.VIP:
                Purchaser.Instance().OpenDiamondWindow();
                break;
            case Head.UnlockType.VIDEOS_WATCHED:
                // Plays an ad only when one is ready; otherwise a localized notice is shown.
                // WatchedRewardedAd is what counts a view toward the unlock.
                if (AdController.Instance().IsRewardedVideoAvailable())
                    AdController.Instance().ShowRewardedVideoAd(AdController.RewardID.CHAR_UNLOCK);
                else
                    InfoAnimController.Instance().ShowLocalizedInfo("gr_334");
                break;
            case Head.UnlockType.IAP_PACK:
                Purchaser.Instance().ShowCoins();
                break;
            case Head.UnlockType.FOLLOW_INSTA:
                instaSubWindow.SetActive(true);
                break;
            case Head.UnlockType.SUBSCRIBE_YOUTUBE:
                youtubeWindow.SetActive(true);
                break;
            case Head.UnlockType.SHARES:
                // The window's active state follows the sharing flag, so it stays closed when
                // sharing is not allowed.
                sharesWindow.SetActive(ServerSideSettings.CurrentSettings().AllowSharing());
                break;
        }
    }


    // 角色解锁通过钻石
    public void ButtonPressedGems(int index)
    {
        // index is the gem cost. For example, with 120 gems and a cost of 100, the player is
        // charged 100 and keeps 20. The unlock is recorded by writing 1 under the character's Id
        // key in PlayerPrefs, not through TryUnlockByCount.
        if (GameController.numGems >= index)
        {
            GameController.GetGems(-index);
            PlayerPrefs.SetInt(curCharacterEntry.head.Id(), 1);
            curCharacterEntry.Focus(false);
            // Refreshing after the write lets UpdateButtonUI show the battle button if the entry
            // now counts as unlocked.
            UpdateButtonUI(curCharacterEntry);
            CurrencyUI.Instance().UpdateUI();
            GameController.Save();
            SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing);
            FacebookTorrinex.Instance().LogUnlockedCharacter();
        }
        else
        {
            // With too few gems, only a message and a currency refresh happen; no gems are spent.
            Debug.Log("钻石不足");
            InfoAnimController.Instance().ShowInfo("钻石不足");
            CurrencyUI.Instance().UpdateUI();
        }
    }

    //跳转角色升级联赛
    public void ButtonPressedLeague(int index)
    {
        // index is used as the trophy-road start location, and rounding an int leaves it
        // unchanged. GetComponent needs a MenuSwitchButton on this same object, or the call
        // throws.
        MenuTrophyRoad.SetStartLocation(Mathf.RoundToInt(index));
        GetComponent<MenuSwitchButton>().OnClick();
    }

    //设置跳转条件
    public void ButtonPressed(int indx)
    {
        // indx is not used; the price comes from the label in nameText via the same table as
        // ChangeBtuttonUI. For example, Beth's label charges 50 gems, and a label with no entry
        // does nothing.
        string nameLabel = nameText.text;
        if (nameLabel == "    科曼    ")
        {
            ButtonPressedGems(100);
        }
        else if (nameLabel == "    贝丝    ")
        {
            ButtonPressedGems(50);
        }
        else if (nameLabel == "    索菲娅    ")
        {
            ButtonPressedGems(150);
        }
        else if (nameLabel == "    拉吉    ")
        {
            ButtonPressedGems(200);
        }
        else if (nameLabel == "    末日手套    ")
        {
            ButtonPressedGems(300);
        }
        else if (nameLabel == "    嘻哈哥    ")
        {
            ButtonPressedGems(100);
        }
        else if (nameLabel == "    赫本    ")
        {
            ButtonPressedGems(300);
        }
        else if (nameLabel == "    中士    ")
        {
            ButtonPressedGems(300);
        }
        else if (nameLabel == "    流浪汉    ")
        {
            ButtonPressedGems(300);
        }
        else if (nameLabel == "    潜水员    ")
        {
            ButtonPressedGems(400);
        }
        else if (nameLabel == "    顽皮小狗    ")
        {
            ButtonPressedGems(400);
        }
        else if (nameLabel == "    弗朗辛    ")
        {
            ButtonPressedGems(500);
        }
        else if (nameLabel == "    青蛙龙    ")
        {
            ButtonPressedGems(500);
        }
        else if (nameLabel == "    西部牛仔    ")
        {
            ButtonPressedGems(500);
        }
        else if (nameLabel == "    红发魔女    ")
        {
            ButtonPressedGems(500);
        }
        else if (nameLabel == "    查克    ")
        {
            ButtonPressedGems(500);
        }
        else if (nameLabel == "    小金刚    ")
        {
            ButtonPressedGems(500);
        }
        else if (nameLabel == "    粉红猫咪    ")
        {
            ButtonPressedGems(500);
        }
        else if (nameLabel == "    幸存者    ")
        {
            ButtonPressedGems(500);
        }
        else if (nameLabel == "    杰姆    ")
        {
            ButtonPressedGems(500);
        }
        else if (nameLabel == "    暗黑龙    ")
        {
            ButtonPressedGems(500);
        }
        else if (nameLabel == "    喷射骑士    ")
        {
            ButtonPressedGems(500);
        }
        else if (nameLabel == "    斯坦曼龙    ")
        {
            ButtonPressedGems(500);
        }
        else if (nameLabel == "    变种人    ")
        {
            ButtonPressedGems(500);
        }
        else if (nameLabel == "    维克托    ")
        {
            ButtonPressedGems(500);
        }
        else if (nameLabel == "    舞蹈家    ")
        {
            ButtonPressedGems(750);
        }
        else if (nameLabel == "    机械人    ")
        {
            ButtonPressedGems(750);
        }
        else if (nameLabel == "    迷失者    ")
        {
            ButtonPressedGems(750);
        }
        else if (nameLabel == "    警长    ")
        {
            ButtonPressedGems(750);
        }
        else if (nameLabel == "    沉默者    ")
        {
            ButtonPressedGems(750);
        }
        else if (nameLabel == "    嘻哈    ")
        {
            ButtonPressedGems(750);
        }
        else if (nameLabel == "    神隐者    ")
        {
            ButtonPressedGems(1000);
        }
        else if (nameLabel == "    艺术家    ")
        {
            ButtonPressedGems(1000);
        }
        else if (nameLabel == "    魔术师    ")
        {
            ButtonPressedGems(1000);
        }
        else if (nameLabel == "    白发女    ")
        {
            ButtonPressedGems(1000);
        }
        else if (nameLabel == "    独眼龙    ")
        {
            ButtonPressedGems(1000);
        }
        else if (nameLabel == "    德韦恩    ")
        {
            ButtonPressedGems(1000);
        }
        else if (nameLabel == "    惊奇队    ")
        {
            ButtonPressedGems(1000);
        }
        else if (nameLabel == "    破坏者    ")
        {
            ButtonPressedGems(1000);
        }
        else if (nameLabel == "    心理医生    ")
        {
            ButtonPressedGems(1000);
        }
        else if (nameLabel == "    骷髅战士    ")
        {
            ButtonPressedGems(1000);
        }
    }
    public void WatchedRewardedAd()
    {
        // Adds one view to the shared vidUnlock counter. For example, a stored 2 with def.count 3
        // becomes 3, which meets the count and unlocks the character. Relies on def from the
        // latest ButtonPressed1 call.
        PlayerPrefs.SetInt("vidUnlock", PlayerPrefs.GetInt("vidUnlock", 0) + 1);
        if (PlayerPrefs.GetInt("vidUnlock", 0) >= def.count)
        {
            curCharacterEntry.TryUnlockByCount(Head.UnlockType.VIDEOS_WATCHED, def.count);
            curCharacterEntry.Focus(false);
            FacebookTorrinex.Instance().LogUnlockedCharacter();
        }
        // Saving, the sound and the refresh run whether or not the count was reached, so the slot
        // always shows the updated progress.
        GameController.Save();
        SoundManager.PlaySound2D(GameSound.Menu_unlock);
        UpdateButtonUI(curCharacterEntry);
    }

}
