/*
 * Builds a posed character from saved high-score details, renders it through a dedicated camera
 * and shares the result as a PNG with localized text. Start hides the contents, waits two seconds
 * and runs MakeHighestSnapshot, which loads or creates the saved details and calls MakeSnapshot.
 * MakeSnapshot rigs the head, clothing and best weapon. WaitThenTakeSnapshot then moves the body
 * to its layer, renders it and hides the contents again. ProcessSnapshot must copy the render
 * texture into snapshotTexture before Share can do anything, and FinishedSharing counts completed
 * shares.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using VoxelBusters.NativePlugins;

public partial class ShareSnapshot : Snapshot {
    private UnityEngine.Texture2D snapshotTexture;
    public UnityEngine.RenderTexture snapshotRenderTexture;
    public UnityEngine.Transform bodyParent;
    private static string _screenshotPath;
    public static ShareSnapshot _instance;
    private int lastRank;
    public Camera camera;
    public CharacterWheel characterWheel;
    public GameObject sharesWindow;
    public SharesCount sharesCount;

    public ShareSnapshot() { }
    /// <summary>
    /// Stored as JSON in PlayerPrefs under highScoreInfo. It holds what MakeSnapshot needs to
    /// rebuild the character.
    /// </summary>
    [System.Serializable]
    public class ShareInfo
    {
        public int rank;
        public string headId;
        public Clothing.ClothingComboDescriptor[] armor;
        public Weapon.WeaponDescriptor[] guns;
    }

    void Awake() {
        _instance = this;
        DontDestroyOnLoad(gameObject);
        CollectContents();
    }

    public static ShareSnapshot Instance() {
        return _instance;
    }

    /// <summary>
    /// Built once from the persistent data folder, as &lt;persistentDataPath&gt;/share.png, and
    /// cached for later calls.
    /// </summary>
    public static string screenshotPath {
        get 
        {
            if (_screenshotPath == null)
            {
                _screenshotPath = string.Format("{0}/{1}", Application.persistentDataPath, "share.png");
            }
            return _screenshotPath;
        }
    }


    IEnumerator Start() {
        HideContents();
        
        yield return Util.WaitForSeconds(2f);
        MakeHighestSnapshot();
    }

    /// <summary>
    /// Set from the saved info when it parses. 1000 is also the rank given to freshly created
    /// default info.
    /// </summary>
    public static int highestRank = 1000;
    
    public void MakeHighestSnapshot() {
        ShareInfo info;
        string shareInfoJson;
        if(PlayerPrefs.HasKey("highScoreInfo")) {
            shareInfoJson = PlayerPrefs.GetString("highScoreInfo");
            if(!string.IsNullOrEmpty(shareInfoJson)) {
                info = JsonUtility.FromJson<ShareInfo>(shareInfoJson);
                if(info != null) {
                    highestRank = info.rank;
                    makeSnapshot(info.headId, info.armor, info.guns, info.rank);
                    return;
                }
            }
        }

        // When no saved info is usable, stores a default of rank 1000, the current head, no armor
        // and the default weapon, so later runs find it.
        info = new ShareInfo();
        info.rank = 1000;
        info.headId = Head.SelectedHeadId();
        info.armor = new Clothing.ClothingComboDescriptor[]{};
        info.guns = new Weapon.WeaponDescriptor[]{Weapon.defaultDescriptor};

        shareInfoJson = JsonUtility.ToJson(info);
        if(!string.IsNullOrEmpty(shareInfoJson)) {
            PlayerPrefs.SetString("highScoreInfo", shareInfoJson);
        }

        MakeSnapshot(info.headId, info.armor, info.guns, info.rank);
    }

    void Update() {

    }

    void makeSnapshot(string headId, Clothing.ClothingComboDescriptor[] armor, Weapon.WeaponDescriptor[] guns, int rank) {
        MakeSnapshot(headId, armor, guns, rank);
    }

    public void MakeSnapshot(string headId, Clothing.ClothingComboDescriptor[] armor, Weapon.WeaponDescriptor[] guns, int rank) {
        ShowContents();
        // Clears bodies from earlier snapshots so that only the new one is captured.
        foreach(Transform child in bodyParent) {
            if(child != bodyParent) {
                GameObject.Destroy(child.gameObject);
            }
        }
        lastRank = rank;
        Head head = Head.Create(headId);
        Body body = head.CreateBody();
        body.GetComponentInChildren<Animator>().SetTrigger("Snapshot");
        int pose = 2;
        body.GetComponentInChildren<Animator>().SetInteger("Pose", pose);

        // Aligns the body to bodyParent with the same scale and zero local offset and rotation.
        body.transform.SetParent(bodyParent);
        body.transform.localScale = bodyParent.localScale;
        body.transform.localPosition = Vector3.zero;
        body.transform.localRotation = Quaternion.Euler(Vector3.zero);

        body.RigHead(head);
        body.RigAimUpPivot();

        if(armor != null) {
            foreach(Clothing.ClothingComboDescriptor o in armor) {
                if(o != null && o.clothingParts != null) {
                    // firstPart is true only for the first part of each combo that was actually
                    // created and rigged.
                    bool firstPart = true;
                    foreach(Clothing.ClothingDescriptor c in o.clothingParts) {
                        Clothing co = PrefabFactory.Instance.CreateClothingPrefab(c.id).GetComponent<Clothing>();
                        if(co != null) {
                            co.type = o.type;
                            body.RigClothing(co, firstPart);
                            firstPart = false;
                        }
                    }
                }
            }
        }

        if(guns != null) {
            List<Weapon.WeaponDescriptor> gl = new List<Weapon.WeaponDescriptor>(guns);
            // Puts non-null descriptors first, then higher rarity first, then higher type. For
            // example, rarities 1, null, 3 become 3, 1, null. Only the top entry is rigged.
            gl.Sort(delegate (Weapon.WeaponDescriptor g1, Weapon.WeaponDescriptor g2) {
                if(g1 == null && g2 != null) return 1;
                if(g1 == null && g2 == null) return 0;
                if(g1 != null && g2 == null) return -1;
                if(g1.rarity < g2.rarity) return 1;
                if(g1.rarity > g2.rarity) return -1;
                if(g1.type < g2.type) return 1;
                if(g1.type > g2.type) return -1;
                return 0;
            });
            if(gl.Count > 0 && gl[0] != null) {
                Weapon g = Weapon.CreateFromDescriptor(gl[0]);
                if(g != null) {
                    body.RigWeapon(g);
                }
            }
        }

        body.GetComponentInChildren<Head>().skipNormalStart = true;
        body.ShowShootingHead();
        StartCoroutine(WaitThenTakeSnapshot(body));
    }

    /// <summary>
    /// Waits a frame before changing the layer and renders 0.15 seconds later. It then waits one
    /// more frame before hiding the contents.
    /// </summary>
    IEnumerator WaitThenTakeSnapshot(Body b) {
        yield return null;
        Util.SetLayerRecursively(b.gameObject, LayerMask.NameToLayer("HighScoreSnapshot"));
        yield return new WaitForSeconds(0.15f);
        TakeSnapshot();
        yield return null;
        HideContents();
    }

    void TakeSnapshot() {
        camera.Render();
    }

    public void ProcessSnapshot() {
        if(snapshotRenderTexture == null) {
            return;
        }

        // Destroys the previous texture before creating a new one the size of the render texture.
        if(snapshotTexture != null) {
            Destroy(snapshotTexture);
        }

        snapshotTexture = new Texture2D(snapshotRenderTexture.width, snapshotRenderTexture.height, TextureFormat.ARGB32, false);
        // ReadPixels reads from the active RenderTexture, so it is set for the copy and cleared
        // afterwards.
        RenderTexture.active = snapshotRenderTexture;
        snapshotTexture.ReadPixels(new Rect(0f, 0f, snapshotRenderTexture.width, snapshotRenderTexture.height), 0, 0, false);
        snapshotTexture.Apply();
        RenderTexture.active = null;
    }

    public void Share() {
        // Nothing happens when the server settings disallow sharing or no snapshot has been
        // processed yet.
        if(!ServerSideSettings.CurrentSettings().AllowSharing()) {
            return;
        }

        if(snapshotTexture == null) {
            return;
        }

        string appStoreLink = @"https://play.google.com/store/apps/details?id=com.garsarel.dinosbattleroyale";

        // Overwrites the same PNG each time. The message key depends on whether the match-over
        // menu is current, and the text is followed by two spaces and appStoreLink.
        File.WriteAllBytes(screenshotPath, snapshotTexture.EncodeToPNG());
        NativeShare nativeShare = new NativeShare();
        nativeShare.AddFile(screenshotPath);
        if (MenusManager.Instance().GetCurMenuType() == MenuType.MP_MATCH_OVER)
        {
            nativeShare.SetText(Localizer.String("gr_426")+"  "+appStoreLink);
        } else
        {
            nativeShare.SetText(Localizer.String("gr_425") + "  " + appStoreLink);
        }
        
        nativeShare.SetSubject("Dinos Royale!");
        nativeShare.SetCallback(FinishedSharing);
        nativeShare.Share();
    }

    private void FinishedSharing(eShareResult _result) {
        Util.Log("Finished sharing\n");
        Util.Log("Share Result = " + _result);

        // Counts every callback whatever its result. The confirmation appears only when the count
        // reaches exactly 5 and the wheel accepts it.
        PlayerPrefs.SetInt("numShares", PlayerPrefs.GetInt("numShares", 0) + 1);
        if(characterWheel.ProcessShares(PlayerPrefs.GetInt("numShares", 0)) && PlayerPrefs.GetInt("numShares", 0) == 5) {
            ConfirmationWindow.Instance().Open(Localizer.String("gr_1"));
            sharesWindow.SetActive(false);
        }
        sharesCount.UpdateText();
    }
}
