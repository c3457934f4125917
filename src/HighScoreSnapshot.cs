/*
 * Keeps a persistent rig that renders the player's best result as a picture: at start it hides the
 * rig, waits, then rebuilds the saved or default character from PlayerPrefs and renders it.
 * MakeSnapshot shows the rig and builds a body with head, clothing and the top-sorted gun; a
 * coroutine then moves it onto the snapshot layer, renders the camera and hides the rig.
 * ProcessSnapshot copies the render texture into a Texture2D shown on the display renderers. Share
 * writes that texture as a PNG, opens the native share sheet and counts shares in its callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using VoxelBusters.NativePlugins;

public partial class HighScoreSnapshot : Snapshot
{
    private UnityEngine.Texture2D snapshotTexture;
    public UnityEngine.RenderTexture snapshotRenderTexture;
    private static string _screenshotPath;
    public UnityEngine.Transform bodyParent;
    public static HighScoreSnapshot _instance;
    /// <summary>
    /// Rank of the last built snapshot, used in the match-over share text.
    /// </summary>
    private int lastRank;
    // Scene data: the renderers that showed the picture are not in the repository; none here.
    public UnityEngine.MeshRenderer[] snapshotRenderers = new UnityEngine.MeshRenderer[0];
    private ClothingPanelEntry prizeEntry;
    public Camera camera;
    public MenuMatchOverMP mmo;
    public CharacterWheel characterWheel;
    public GameObject sharesWindow;
    public SharesCount sharesCount;


    /// <summary>
    /// Stored as JSON in the highScoreInfo PlayerPrefs key via JsonUtility, which serializes these
    /// public fields.
    /// </summary>
    [System.Serializable]
    public class HighScoreInfo
    {
        public int rank;
        public string headId;
        public Clothing.ClothingComboDescriptor[] armor;
        public Weapon.WeaponDescriptor[] guns;
    }

    public HighScoreSnapshot()
    {

    }

    void Awake()
    {
        // Each Awake overwrites the static handle; CollectContents must run before any
        // HideContents or ShowContents call.
        _instance = this;
        DontDestroyOnLoad(this.gameObject);
        CollectContents();
    }

    public static string screenshotPath
    {
        get 
        {
            // Built once under the persistent data folder and reused by every Share.
            if (_screenshotPath == null)
            {
                _screenshotPath = string.Format("{0}/{1}", Application.persistentDataPath, "highScore.png");
            }
            return _screenshotPath;
        }
    }

    public static HighScoreSnapshot Instance()
    {
        return _instance;
    }

    IEnumerator Start()
    {
        HideContents();
        yield return Util.WaitForSeconds(1.0f, 0.1f);
        MakeHighestSnapshot();
    }

    /// <summary>
    /// Starting value, also the rank written when no info is saved; updated on load and by
    /// SaveInfo.
    /// </summary>
    public static int highestRank = 1000;
    public void MakeHighestSnapshot()
    {
        HighScoreInfo info;
        string highScoreInfoStr;

        // A usable saved entry is rebuilt and the method returns; a missing key, empty string or
        // null result falls through to the default.
        if (PlayerPrefs.HasKey("highScoreInfo"))
        {
            highScoreInfoStr = PlayerPrefs.GetString("highScoreInfo");
            if (!string.IsNullOrEmpty(highScoreInfoStr))
            {
                info = JsonUtility.FromJson<HighScoreInfo>(highScoreInfoStr);
                if (info != null)
                {
                    highestRank = info.rank;
                    makeSnapshot(info.headId, info.armor, info.guns, info.rank);
                    return;
                }
            }
        }
        
        // Default is the current head, no armor, only the default weapon; saving it makes later
        // loads take the first branch.
        info = new HighScoreInfo();
        info.rank = 1000;
        info.headId = Head.SelectedHeadId();
        info.armor = new Clothing.ClothingComboDescriptor[0];
        info.guns = new Weapon.WeaponDescriptor[] { Weapon.defaultDescriptor };

        highScoreInfoStr = JsonUtility.ToJson(info);
        if (!string.IsNullOrEmpty(highScoreInfoStr))
        {
            PlayerPrefs.SetString("highScoreInfo", highScoreInfoStr);
        }
        MakeSnapshot(info.headId, info.armor, info.guns, info.rank);
    }

    void Update()
    {
    }

    public void SaveInfo(string headId, Clothing.ClothingComboDescriptor[] armor, Weapon.WeaponDescriptor[] guns, int rank)
    {
        HighScoreInfo info = new HighScoreInfo();
        info.rank = rank;
        info.headId = headId;
        info.armor = armor;
        info.guns = guns;

        string infoStr = JsonUtility.ToJson(info);
        if (!string.IsNullOrEmpty(infoStr))
        {
            PlayerPrefs.SetString("highScoreInfo", infoStr);
            // highestRank changes only when the JSON was written.
            highestRank = info.rank;
        }
    }

    private void makeSnapshot(string headId, Clothing.ClothingComboDescriptor[] armor, Weapon.WeaponDescriptor[] guns, int rank)
    {
        MakeSnapshot(headId, armor, guns, rank);
    }

    public void MakeSnapshot(string headId, Clothing.ClothingComboDescriptor[] armor, Weapon.WeaponDescriptor[] guns, int rank)
    {
        Util.LogFormat("SNAPSHOT: Making high score snapshot");
        ShowContents(); // show snapshot display so the snashot camera can see it

        // clean up the copy
        foreach (Transform child in bodyParent)
        {
            // Destroy takes effect at end of frame, so removing the previous body while iterating
            // still visits each child.
            if (child != bodyParent)
            {
                Destroy(child.gameObject);
            }
        }
            
        lastRank = rank;

        Head head = Head.Create(headId);
        Body origin = head.CreateBody();

        Animator animator = origin.GetComponentInChildren<Animator>();
        animator.SetTrigger("Snapshot");

        int pose = 1;

        animator.SetInteger("Pose", pose);
        // Puts the body at bodyParent's origin with unit scale and no rotation.
        origin.transform.SetParent(bodyParent);
        origin.transform.localScale = Vector3.one;
        origin.transform.localPosition = Vector3.zero;
        origin.transform.localRotation = Quaternion.identity;

        origin.RigHead(head);
        
        origin.RigAimUpPivot();

        if (armor != null)
        {
            foreach (Clothing.ClothingComboDescriptor combo in armor)
            {
                if ((combo != null) && (combo.clothingParts != null))
                {
                    // Only the first part of each combo is rigged with firstPart true; later parts
                    // of that combo get false.
                    bool firstPart = true;
                    foreach (Clothing.ClothingDescriptor part in combo.clothingParts)
                    {
                        Clothing newClothing = PrefabFactory.Instance.CreateClothingPrefab(part.id).GetComponent<Clothing>();
                        if (newClothing != null)
                        {
                            newClothing.type = combo.type;
                            origin.RigClothing(newClothing, firstPart, true);

                            firstPart = false;
                        }
                    }
                }
            }
        }

        if (guns != null)
        {
            // Sorting a copy leaves the caller's array order unchanged. Nulls go last, higher
            // rarity first, then higher type; e.g. rarities 1, null, 3 sort to 3, 1, null.
            List<Weapon.WeaponDescriptor> sortedGuns = new List<Weapon.WeaponDescriptor>(guns);

            sortedGuns.Sort(delegate (Weapon.WeaponDescriptor g1, Weapon.WeaponDescriptor g2)
            {
                if ((g1 == null) && (g2 != null))
                {
                    return 1;
                }
                else if ((g1 != null) && (g2 == null))
                {
                    return -1;
                }
                else if ((g1 == null) && (g2 == null))
                {
                    return 0;
                }
                else if (g1.rarity > g2.rarity)
                {
                    return -1;
                }
                else if (g1.rarity < g2.rarity)
                {
                    return 1;
                }
                else if (g1.type > g2.type)
                {
                    return -1;
                }
                else if (g1.type < g2.type)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            });

            // Only the top gun is rigged; an empty or all-null list rigs no weapon.
            if ((sortedGuns.Count > 0) && (sortedGuns[0] != null))
            {
                Weapon gun = Weapon.CreateFromDescriptor(sortedGuns[0]);
                if (gun != null)
                {
                    origin.RigWeapon(gun);
                }
            }
        }

        origin.GetComponentInChildren<Head>().skipNormalStart = true;
        origin.ShowShootingHead();


        // Contents stay shown until the coroutine hides them after rendering.
        StartCoroutine(WaitThenTakeSnapshot(origin));
    }

    IEnumerator WaitThenTakeSnapshot(Body b)
    {
        // Waits a frame before setting the layer recursively on the new body, then 0.15 seconds
        // before rendering.
        yield return null;
        Util.SetLayerRecursively(b.gameObject, LayerMask.NameToLayer("HighScoreSnapshot"));
        yield return new WaitForSeconds(0.15f);
        TakeSnapshot();
        // Hides the rig one frame after the render.
        yield return null;
        HideContents();
    }

    private void TakeSnapshot()
    {
        // Renders once into the camera's target; ProcessSnapshot does the readback, so it has to
        // run after this.
        camera.Render();
    }

    public void ProcessSnapshot()
    {
        Util.LogFormat("SNAPSHOT: processing snapshot");
        // Without a render texture nothing is read and the earlier snapshotTexture stays.
        if (snapshotRenderTexture == null)
        {
            return;
        }

        // Destroys the previous texture so repeated processing doesn't keep old ones alive.
        if (snapshotTexture != null)
        {
            Destroy(snapshotTexture);
        }

        snapshotTexture = new Texture2D(snapshotRenderTexture.width, snapshotRenderTexture.height, TextureFormat.ARGB32, false);

        // ReadPixels reads from the active render texture, so it is set for the copy and cleared
        // after; Apply uploads the copied pixels.
        RenderTexture.active = snapshotRenderTexture;
        snapshotTexture.ReadPixels(new Rect(0, 0, snapshotRenderTexture.width, snapshotRenderTexture.height), 0, 0, false);
        snapshotTexture.Apply();
        RenderTexture.active = null;

        // Every display renderer is activated and given the new texture before mmo shows the
        // picture button.
        foreach (MeshRenderer mr in snapshotRenderers)
        {
            mr.gameObject.SetActive(true);
            mr.material.mainTexture = snapshotTexture;
        }

        mmo.ShowPictureButton();
    }

    public void Share(ClothingPanelEntry e = null)
    {
        // Nothing to share until ProcessSnapshot has made a texture.
        if (snapshotTexture == null)
        {
            return;
        }

        string playStore = "https://play.google.com/store/apps/details?id=com.garsarel.dinosbattleroyale";

        // Each share overwrites the same PNG file.
        File.WriteAllBytes(screenshotPath, snapshotTexture.EncodeToPNG());
        NativeShare n = new NativeShare();
        n.AddFile(screenshotPath);

        // On the match-over menu the text includes lastRank through Util.OrdinalSuffix; elsewhere
        // a general message is used.
        if (MenusManager.Instance().GetCurMenuType() == MenuType.MP_MATCH_OVER)
        {
            n.SetText(string.Format("I just got {0} in #DinosRoyale ! Come fight with me! {1}", Util.OrdinalSuffix(lastRank), playStore));
        }
        else
        {
            n.SetText(string.Format("Check this out! -> Multiplayer Battle Royale with Dinosaurs! :O #DinosRoyale  {0}", playStore));
        }

        n.SetSubject("Dinos Royale!");
        n.SetCallback(FinishedSharing);

        n.Share();
        prizeEntry = e;
    }

    void FinishedSharing( eShareResult _result)
    {
        Util.Log("Finished sharing\n");
        Util.Log("Share Result = " + _result);

        // Every callback counts, whatever the result; the incremented total is stored before
        // ProcessShares reads it, and a true return opens a confirmation and closes the shares
        // window.
        PlayerPrefs.SetInt("numShares", PlayerPrefs.GetInt("numShares", 0) + 1);
        if (characterWheel.ProcessShares(PlayerPrefs.GetInt("numShares", 0)))
        {
            ConfirmationWindow.Instance().Open(Localizer.String("gr_1"));
            sharesWindow.SetActive(false);
        }

        sharesCount.UpdateText();
    }
}
