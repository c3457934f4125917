// The start: does the Unity engine host's part and no more. It registers the root objects of each
// scene the code loads (the scene files themselves are not in the repository), loads the start scene,
// runs frames, and reads typed commands on standard input standing in for the player's taps:
//   tap Type.Method [args]   calls that public method on the live object of that type (or the static method), then runs a frame
//   tap Type[N].Method ...   the same on the Nth live object of that type (from 0, in the order the scene holds them)
//   show Type                activates the inactive scene window of that type and the inactive objects above it (standing in for the scene button that opens it)
//   wait N                   runs N frames
// End of input quits as the app would (OnApplicationQuit, PlayerPrefs saved). What it shows is the Debug.Log output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public const string StartScene = "Start";

    // The root components of each scene, one GameObject each. Names of types that are not in the build are skipped.
    static readonly string[] startRoots = {
        "GameController", "NetworkManagerTorrinex", "LobbyManager", "ServerSideSettings", "Purchaser", "AdController",
        "MissionsManager", "JoinGamePromptController", "ConnectionOverlay", "SoundManager", "PrefabFactory",
        "CoroutineManager", "ObjectPoolManager", "PickupPool", "CloudSaveDataController",
        "MenusManager", "MenuStart", "MenuTrophyRoad", "CurrencyUI", "CharacterWheel", "DifficultySelect", "ConfirmationWindow",
        "MenuTransition", "MenuArena", "SoldierStand", "GameModeSelect", "ArSupportWrapper", "FacebookTorrinex", "CaptureManager",
        "HighScoreSnapshot", "ShareSnapshot", "PromoButton",
        "MenuCharacter", "MenuFriends", "MenuMatchOverMP", "MenuArSetup", "MenuJoin", "MenuLevelSelectSP", "MenuLevelSelectMP",
        "ExperienceManager", "TrophyRoadManager", "AchievementTracker", "EventManager", "TorrinexTimer", "InfoAnimController",
        "StatsWindow", "EmotesMenu", "EmoteUI", "PerkPrompt", "SocialPrize", "Emailer", "SwatchManager",
        "TutorialPanels", "TitleAnim", "RewardBox", "RateUsPrompt", "SettingsMenu", "QualityControl",
        "LootBoxMenuController", "TrophyPanel", "PlayerNameSetter", "RegionPanel", "GameLobbyMenu", "TutBut",
        "UpgradeBar", "CharacterSelectButtons", "CharacterPanel", "ClothingPanel", "QuitBack", "WatchAgainMenu", "StorePageButton",
    };
    static readonly string[] matchRoots = {
        "MatchManager", "Arena", "UIManager", "PlayAreaWall", "MiniMap", "SpawnSelector", "GameCamera", "InputManager",
        "TeammateList", "PlayerIndicators", "ShadowsManager", "ColliderDictionaryManager", "EffectsManager", "NavMeshHandler",
        "Arrow", "MessageQueue", "KillReport", "FootstepController", "FollowPlayer", "PlayerController", "EdgeMarkerController",
        "DeathMessageQueue",
    };
    static readonly string[] tutorialRoots = {
        "TutorialManager", "TutorialArena", "UIManager", "PlayAreaWall", "MiniMap", "GameCamera", "InputManager",
        "PlayerIndicators", "ShadowsManager", "ColliderDictionaryManager", "EffectsManager", "NavMeshHandler", "Arrow",
        "MessageQueue", "FollowPlayer", "PlayerController", "DeathMessageQueue", "KillReport",
    };
    static readonly string[] arRoots = {
        "ArMatchManager", "ArPlaySurface", "ArModeController", "ArUIController", "UIManager", "PlayAreaWall", "MiniMap",
        "InputManager", "PlayerIndicators", "ShadowsManager", "ColliderDictionaryManager", "EffectsManager", "NetworkedARManager",
    };

    // Scene children that a job needs and no placeholder gives, as the scene held them (see SceneBuilder.Held): which
    // child, under which object, along which path, active at load or not, how many, and the values the scene gave each.
    static readonly (string, string, string, bool, int, Action<Component, int>)[] startChildren = {
        ("LootBox", "LootBoxMenuController", "LootBoxMenu/Crate", false, 1, null), ("gems crateTops crateBottoms", "LootBox", "", true, 3, null),
        ("MissionsUI", "MenuStart", "", false, 1, null), ("MissionSlot", "MissionsUI", "", true, 3, (c, i) => ((MissionSlot)c).slot = i),
        ("goalTexts rewardTexts timerTexts gemIcons coinIcons", "MissionSlot", "", true, 1, null), ("EmblemsMenu", "StatsWindow", "", true, 1, null),
        ("EmblemEntry", "EmblemsMenu", "content", true, 14, (c, i) => ((EmblemEntry)c).emblem = UnityEngine.Object.FindObjectOfType<PrefabFactory>().emblems[i]),
        // The arenas' corners, square around the first zone (PlayAreaWall: radius 225 in a match, 80 in the tutorial),
        // and the match arena's loot areas on rings around its middle, of each rarity, reaching dinosaurs of each size.
        ("origin right forward", "Arena", "", true, 1, (c, i) => c.transform.localPosition = Corner(c.name, 140f)),
        ("origin right forward", "TutorialArena", "", true, 1, (c, i) => c.transform.localPosition = Corner(c.name, 55f)),
        ("LootArea", "Arena", "", true, 12, (c, i) =>
        {
            LootArea area = (LootArea)c;
            area.transform.localPosition = Quaternion.Euler(0f, i * 30f, 0f) * Vector3.forward * (40f + 40f * (i % 3));
            area.radius = 8f;
            area.rarity = (Rarity)(i % 3);
            area.reachesSmall = true;
            area.reachesMedium = i % 2 == 0;
            area.reachesLarge = i % 4 == 0;
        }),
    };

    static Vector3 Corner(string name, float half) => new Vector3(name == "right" ? half : -half, 0f, name == "forward" ? half : -half);

    // The prefabs the code instantiates by path, with the components each carried (what the code reads off it), on the
    // prefab and on child objects of its own; the engine stand-in builds them when the path is loaded and fills their
    // null references as it does a scene root's.
    static readonly (string path, Type[] components, Type[] childComponents)[] prefabs = {
        (NetworkedPlayer.prefabPath, new[] { typeof(PhotonView), typeof(CapsuleCollider), typeof(UnityEngine.AI.NavMeshObstacle), typeof(NetworkedPlayer) }, new[] { typeof(FireEffect) }),
        (AIPlayer.prefabPath, new[] { typeof(PhotonView), typeof(CapsuleCollider), typeof(UnityEngine.AI.NavMeshObstacle), typeof(UnityEngine.AI.NavMeshAgent), typeof(AIPlayer), typeof(AIController) }, new[] { typeof(FireEffect) }),
        ("Prefabs/WeaponPickup", new[] { typeof(PhotonView), typeof(WeaponPickup) }, null),
        ("Prefabs/ClothingPickup", new[] { typeof(PhotonView), typeof(ClothingPickup) }, null),
        ("Prefabs/AmmoPickup", new[] { typeof(PhotonView), typeof(AmmoPickup) }, null),
        ("Prefabs/HealthPickup", new[] { typeof(PhotonView), typeof(HealthPickup) }, null),
        ("Prefabs/GrenadePickup", new[] { typeof(PhotonView), typeof(GrenadePickup) }, null),
        ("Prefabs/CratePickup", new[] { typeof(PhotonView), typeof(CratePickup) }, null),
        ("Prefabs/NetworkedProjectile", new[] { typeof(PhotonView), typeof(Rigidbody), typeof(SphereCollider), typeof(NetworkedProjectile) }, null),
        ("NetworkedCameraMarker", new[] { typeof(PhotonView) }, null),
    };

    // The dinosaurs: each world dinosaur (by its path) and the rider's networked copy it points at as its basePrefab,
    // named by its E_DINO_TYPE.
    static readonly (string path, E_DINO_TYPE type)[] dinos = {
        ("Prefabs/Dinos/Raptor_World", E_DINO_TYPE.RAPTOR), ("Prefabs/Dinos/Tric_World", E_DINO_TYPE.TRI), ("Prefabs/Dinos/Rex_World", E_DINO_TYPE.REX),
    };

    static bool viewsJoined;

    // Names the code finds root objects by (GameObject.Find).
    static readonly Dictionary<string, string> rootNames = new Dictionary<string, string> { ["FollowPlayer"] = "MainCameraTarget" };

    // Start-scene buttons held under a menu that survives scene loads, so they can be pressed again after a match.
    static readonly Dictionary<string, string> startParents = new Dictionary<string, string> { ["TutBut"] = "MenuStart", ["PerkPrompt"] = "MenuStart" };

    static Type FindType(string name) => typeof(Program).Assembly.GetType(name);

    static Type[] Types(string[] names) => names.Select(FindType).Where(t => t != null).ToArray();

    /// <summary>Registers every scene the code loads, the start scene first (build index 0), and the prefabs.</summary>
    public static void RegisterScenes()
    {
        if (!viewsJoined)
        {
            // The scene files gave their networked root objects a PhotonView; the stand-in scenes get one here.
            // They also gave some roots the name the code finds them by, held the match UI's canvas and camera, and held some
            // buttons under a menu that survives scene loads.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                foreach (Photon.MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<Photon.MonoBehaviour>())
                    if (b.transform.parent == null && b.GetComponent<PhotonView>() == null)
                        b.gameObject.AddComponent<PhotonView>();
                foreach (var named in rootNames)
                    if (FindType(named.Key) is Type t && UnityEngine.Object.FindObjectOfType(t) is Component c)
                        c.gameObject.name = named.Value;
                // The scenes with the match UI held its canvas and camera: an object tagged UICamera with the Camera on a child.
                if (UnityEngine.Object.FindObjectOfType<UIManager>() is UIManager ui)
                {
                    new GameObject("Canvas", typeof(Canvas)).transform.SetParent(ui.transform);
                    new GameObject("Camera", typeof(Camera)).transform.SetParent(new GameObject("UICamera") { tag = "UICamera" }.transform);
                }
                if (scene.name == StartScene)
                {
                    foreach (var held in startParents)
                        if (UnityEngine.Object.FindObjectOfType(FindType(held.Key)) is Component child && UnityEngine.Object.FindObjectOfType(FindType(held.Value)) is Component parent)
                            child.transform.SetParent(parent.transform);
                    // The snapshot cameras carried the scripts that hand each render on to their snapshot.
                    HighScoreSnapshot.Instance().camera.gameObject.AddComponent<SnapshotCamera>().highScoreSnapshot = HighScoreSnapshot.Instance();
                    ShareSnapshot.Instance().camera.gameObject.AddComponent<SnapshotShareCamera>().shareSnapshot = ShareSnapshot.Instance();
                }
            };
            viewsJoined = true;
        }
        SceneBuilder.Held = startChildren;
        EngineHost.RegisterScene(StartScene, Types(startRoots));
        foreach (string map in new[] { "DinoMap1", "battleMap2", "battleMap3", "battleMap4" })
            EngineHost.RegisterScene(map, Types(matchRoots));
        EngineHost.RegisterScene("ar", Types(arRoots));
        EngineHost.RegisterScene("Tutorial", Types(tutorialRoots));
        EngineHost.RegisterScene("Empty");
        foreach (var prefab in prefabs)
            EngineHost.RegisterPrefab(prefab.path, prefab.components, prefab.childComponents);
        foreach (var dino in dinos)
        {
            EngineHost.RegisterPrefab(dino.type.ToString(), new[] { typeof(PhotonView), typeof(BaseDinosaur) });
            EngineHost.RegisterPrefab(dino.path, new[] { typeof(PhotonView), typeof(UnityEngine.AI.NavMeshObstacle), typeof(WorldDinosaur) }, null, world =>
            {
                WorldDinosaur worldDino = world.GetComponent<WorldDinosaur>();
                worldDino.dinoType = dino.type;
                worldDino.basePrefab = Resources.Load<BaseDinosaur>(dino.type.ToString());
            });
        }
    }

    public static int Main(string[] args)
    {
        RegisterScenes();
        SceneManager.LoadScene(StartScene);
        EngineHost.RunFrames(1);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                continue;
            try
            {
                if (words[0] == "wait")
                    EngineHost.RunFrames(words.Length > 1 ? int.Parse(words[1]) : 1);
                else if (words[0] == "tap" && words.Length > 1)
                {
                    Tap(words[1], words.Skip(2).ToArray());
                    EngineHost.RunFrames(1);
                }
                else if (words[0] == "show" && words.Length > 1)
                {
                    Show(words[1]);
                    EngineHost.RunFrames(1);
                }
                else
                    Console.WriteLine("unknown command: " + line);
            }
            catch (Exception e)
            {
                Console.WriteLine("command failed: " + line + ": " + (e.InnerException ?? e).Message);
            }
        }
        EngineHost.Quit();
        return 0;
    }

    /// <summary>Activates the inactive scene object of that type and each inactive object above it, so that it is active in
    /// the hierarchy, as the scene button that opens that window does.</summary>
    public static void Show(string typeName)
    {
        Type type = FindType(typeName) ?? throw new ArgumentException("no type " + typeName);
        Component window = UnityEngine.Object.FindObjectsOfType(type, true).OfType<Component>().FirstOrDefault(c => !c.gameObject.activeInHierarchy)
            ?? throw new InvalidOperationException("no inactive " + typeName);
        Console.WriteLine("> show " + typeName);
        for (Transform t = window.transform; t != null; t = t.parent)
            if (!t.gameObject.activeSelf)
                t.gameObject.SetActive(true);
    }

    /// <summary>Calls Type.Method (or Type[N].Method) with the given words as arguments, on the live object of that type
    /// (the Nth, from 0) or statically.</summary>
    public static object Tap(string target, params string[] args)
    {
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot);
        int index = 0;
        int bracket = typeName.IndexOf('[');
        if (bracket >= 0)
        {
            index = int.Parse(typeName.Substring(bracket + 1).TrimEnd(']'), CultureInfo.InvariantCulture);
            typeName = typeName.Substring(0, bracket);
        }
        Type type = FindType(typeName) ?? throw new ArgumentException("no type " + typeName);
        string methodName = target.Substring(dot + 1);
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length)
            ?? throw new ArgumentException("no public method " + target + " taking " + args.Length + " arguments");
        object instance = null;
        if (!method.IsStatic)
        {
            UnityEngine.Object[] live = UnityEngine.Object.FindObjectsOfType(type);
            if (live.Length == 0)
                throw new InvalidOperationException("no live " + type.Name);
            if (index >= live.Length)
            {
                Console.WriteLine("no " + type.Name + "[" + index + "]: " + live.Length + " live");
                return null;
            }
            instance = live[index];
        }
        ParameterInfo[] ps = method.GetParameters();
        object[] values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
            values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
        Console.WriteLine("> tap " + target + (args.Length > 0 ? " " + string.Join(" ", args) : ""));
        object result = method.Invoke(instance, values);
        if (result is System.Collections.IEnumerator routine && instance is MonoBehaviour behaviour)
            behaviour.StartCoroutine(routine);
        return result;
    }

    static object Convert(string word, Type type)
    {
        if (type.IsEnum)
            return Enum.Parse(type, word, true);
        if (type == typeof(string))
            return word;
        return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
    }
}
