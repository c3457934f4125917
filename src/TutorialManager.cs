/*
 * Runs a scripted tutorial on top of the match manager as a numbered stage machine. tutorialStep
 * holds the stage, and AdvanceTutorial(step) moves on only when its argument equals that stage, so
 * player callbacks, fallback timers, EndMatch and the last AI leaving can all ask for the same
 * advance and only the first request counts. Stages 2, 4, 6 and 8 unfreeze input and wait for a
 * task (moving, shooting, picking up) or a 15-second timer. Stages 3, 5, 7 and 9 show a prompt and
 * freeze input, and stages 5 and 7 also scatter pickups around the player. Stage 11 releases the
 * AI opponents for a short match, stage 12 ends it, and stage 13 records completion and leaves
 * through QuitTutorial.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.AI;
using System.Collections.Generic;

public partial class TutorialManager : MatchManager {
	/// <summary>
	/// Set in Awake and returned by Current, so it refers to the most recent instance to wake.
	/// </summary>
	private static TutorialManager tutorialManager;
	private bool playedEndSound;
	/// <summary>
	/// Starts at 0 and only grows, one stage per accepted AdvanceTutorial call, up to 13.
	/// </summary>
	private int tutorialStep;
	/// <summary>
	/// Each of these three counters is read only while the tutorial is at one stage: 2, 4 and 8
	/// respectively.
	/// </summary>
	private float totalMoveDist;
	private float totalShootTime;
	private int totalPickups;
	public GameObject prompt1;
	public GameObject prompt2;
	public GameObject prompt3;
	public GameObject prompt4;
	public GameObject prompt5;
	public GameObject prompt5_a;
	public GameObject prompt5_b;
	public GameObject prompt6;
	public GameObject firstTutObj;
	public GameObject otherTutObj;
	public GameObject playerCounter;
	public Animator smgAnimator;
	public Transform startPosition;
	public Transform zoneStartPosition;

	/// <summary>
	/// Tutorial loot lands on the arena's walkable ground; largeNavGroup asks for ground that a
	/// large dinosaur can reach, otherwise any ground a small one can reach will do.
	/// </summary>
	public Vector3 NormalizedPositionToWalkablePosition(Vector2 normalizedPosition, out Vector2 correctedPosition, bool largeNavGroup) {
		return Arena.Current().NormalizedPositionToWalkablePosition(normalizedPosition, out correctedPosition, largeNavGroup ? E_NAV_GROUP.LARGE : E_NAV_GROUP.SMALL);
	}

	public static TutorialManager Current() {
		return tutorialManager;
	}

	public void OnDisconnectedFromPhoton() {
		QuitTutorial(false);
	}
	
	/// <summary>
	/// Input stays frozen from here until stage 2. The 6-second timer opens stage 1 unless
	/// something has already moved the tutorial past 0.
	/// </summary>
	protected virtual void Awake() {
		base.Awake();
		tutorialManager = this;
		StartCoroutine(WaitThenDo(6f,
			delegate()
			{
				if(tutorialStep == 0) {
					AdvanceTutorial(0);
				}
			}
		));
		InputManager.Freeze();
	}
	
	protected override void Start() {
		base.Start();
		// Applied after the base Start, so it overrides whatever difficulty that set.
		GameController.difficulty = Difficulty.EASY;
	}

	/// <summary>
	/// The body is empty and does not call the base, so none of the base class's per-frame match
	/// logic runs here.
	/// </summary>
	protected override void Update() {
		//do nothing
	}
	
	/// <summary>
	/// The coroutine belongs to this component, so it stops if the component is destroyed or
	/// disabled. A null action just waits.
	/// </summary>
	IEnumerator WaitThenDo(float waitTime, System.Action action) {
		yield return new WaitForSeconds(waitTime);
		if(action != null) {
			action();
		}
	}

	/// <summary>
	/// Distance only counts at stage 2 and must exceed 20 strictly. For example, 41 calls of 0.5
	/// give 20.5 and advance the tutorial, while 40 calls (20.0) do not.
	/// </summary>
	public void PlayerMoved(float dist) {
		if(tutorialStep == 2) {
			totalMoveDist += dist;
			if(totalMoveDist > 20f) {
				AdvanceTutorial(2);
			}
		}
	}

	/// <summary>
	/// Fed per-frame deltaTime while firing, so the stage needs just over 2 seconds of cumulative
	/// shooting. At 60 fps that is about 121 firing frames.
	/// </summary>
	public void PlayerShot(float deltaTime) {
		if(tutorialStep == 4) {
			totalShootTime += deltaTime;
			if(totalShootTime > 2f) {
				AdvanceTutorial(4);
			}
		}
	}

	/// <summary>
	/// Each pickup at stage 6 schedules its own delayed advance. The stage check inside the
	/// delegate and the guard in AdvanceTutorial mean only the first one takes effect.
	/// </summary>
	public void PlayerPickedUpSMG() {
		if(tutorialStep == 6) {
			StartCoroutine(WaitThenDo(1.5f,
				delegate()
				{
					if(tutorialStep == 6) {
						AdvanceTutorial(6);
					}
				}
			));
		}
	}

	/// <summary>
	/// The second and any later pickups at stage 8 each schedule a delayed advance, and only the
	/// first to fire is accepted.
	/// </summary>
	public void PlayerPickedUpArmor() {
		if(tutorialStep == 8) {
			totalPickups++;
			if(totalPickups >= 2) {
				StartCoroutine(WaitThenDo(1.5f,
					delegate()
					{
						if(tutorialStep == 8) {
							AdvanceTutorial(8);
						}
					}
				));
			}
		}
	}
	
	/// <summary>
	/// True from the AI match stage onward, including the end screens.
	/// </summary>
	public bool ShouldDoPlayZone() {
		return tutorialStep >= 11;
	}

	public void AdvanceTutorial(int step) {
		// Duplicate or stale requests are ignored. For example, if PlayerMoved has already
		// advanced 2→3, the 15-second timer's AdvanceTutorial(2) returns here.
		if(tutorialStep != step) {
			return;
		}
		float rand = 0f;
		tutorialStep++;
		switch(tutorialStep) {
		case 1:
			UIManager.Instance().HideGameplayUI();
			prompt1.SetActive(true);
			break;
		case 2:
			prompt1.SetActive(false);
			SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
			InputManager.Unfreeze();
			UIManager.Instance().ShowGameplayUI();
			StartCoroutine(WaitThenDo(15f,
				delegate()
				{
					if(tutorialStep == 2) {
						AdvanceTutorial(2);
					}
				}
			));
			break;
		case 3:
			prompt2.SetActive(true);
			UIManager.Instance().HideGameplayUI();
			SoundManager.PlaySound2D(GameSound.Menu_Switch, 1f);
			InputManager.Freeze();
			break;
		case 4:
			prompt2.SetActive(false);
			SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
			InputManager.Unfreeze();
			UIManager.Instance().ShowGameplayUI();
			StartCoroutine(WaitThenDo(15f,
				delegate()
				{
					if(tutorialStep == 4) {
						AdvanceTutorial(4);
					}
				}
			));
			break;
		case 5:
			prompt3.SetActive(true);
			SoundManager.PlaySound2D(GameSound.Menu_Switch, 1f);
			InputManager.Freeze();
			UIManager.Instance().HideGameplayUI();
			// A ring of five light weapons. 360/5 is integer division giving 72°, so the slots sit
			// at 72°·i plus a shared random rotation of ±90° and a per-item jitter of ±15°, 2 to 5
			// units from the player. Points that fail the nav-mesh sample are skipped, so fewer
			// than five may appear.
			rand = Random.Range(-90f, 90f);
			for(int i = 0; i < 5; i++) {
				NavMeshHit hit;
				if(NavMeshHandler.SamplePosition(NetworkedPlayer.myPlayer.transform.position + Quaternion.Euler(0f, (360 / 5) * i + rand + Random.Range(-15f, 15f), 0f) * Vector3.forward * Random.Range(2f, 5f), out hit, float.PositiveInfinity, E_NAV_GROUP.SMALL)) {
					WeaponPickup weapon = WeaponPickup.CreateLight();
					// Each weapon is dropped 1 unit above the sampled point. About half are
					// flipped 180° about the forward axis before a random yaw.
					weapon.Drop(hit.position + Vector3.up * 1f, (Random.Range(0, 2) == 0 ? Quaternion.identity : Quaternion.Euler(Vector3.forward * 180f)) * Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)), false);
				}
			}
			break;
		case 6:
			prompt3.SetActive(false);
			SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
			InputManager.Unfreeze();
			UIManager.Instance().ShowGameplayUI();
			// The animator flag stays set only for stage 6 and is cleared again at stage 7.
			smgAnimator.SetBool("Tutorial", true);
			StartCoroutine(WaitThenDo(15f,
				delegate()
				{
					if(tutorialStep == 6) {
						AdvanceTutorial(6);
					}
				}
			));
			break;
		case 7:
			// Clears the unclaimed weapons, deregistering each from the local player before
			// deactivating it. Hidden pickups are left alone.
			foreach(WeaponPickup weaponPickup in FindObjectsOfType<WeaponPickup>()) {
				if(weaponPickup.IsHidden()) {
					//do nothing
				}
				else {
					weaponPickup.DeregisterWithPlayer(NetworkedPlayer.myPlayer);
					weaponPickup.gameObject.SetActive(false);
				}
			}
			rand = Random.Range(-90f, 90f);
			// Seven clothing items in a ring. 360/7 truncates to 51°, so the slots span 306° and
			// leave a 54° gap between the last and the first, with ±10° jitter.
			for(int i = 0; i < 7; i++) {
				NavMeshHit hit;
				if(NavMeshHandler.SamplePosition(NetworkedPlayer.myPlayer.transform.position + Quaternion.Euler(0f, (360 / 7) * i + rand + Random.Range(-10f, 10f), 0f) * Vector3.forward * Random.Range(2f, 5f), out hit, float.PositiveInfinity, E_NAV_GROUP.SMALL)) {
					ClothingPickup clothing = ClothingPickup.CreateRandom(Rarity.COUNT, Clothing.Type.COUNT);
					clothing.Drop(hit.position + Vector3.up * 1f, Quaternion.Euler(new Vector3(0f, Random.Range(0f, 360f), 0f)), false);		
				}
			}
			prompt4.SetActive(true);	
			SoundManager.PlaySound2D(GameSound.Menu_Switch, 1f);
			InputManager.Freeze();
			smgAnimator.SetBool("Tutorial", false);
			UIManager.Instance().HideGameplayUI();
			break;
		case 8:
			prompt4.SetActive(false);
			SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
			InputManager.Unfreeze();
			UIManager.Instance().ShowGameplayUI();
			StartCoroutine(WaitThenDo(15f,
				delegate()
				{
					if(tutorialStep == 8) {
						AdvanceTutorial(8);
					}
				}
			));
			break;
		case 9:
			// Clears every visible WorldPickup before the loot phase, in the same way as at stage
			// 7.
			foreach(WorldPickup pickup in FindObjectsOfType<WorldPickup>()) {
				if(pickup.IsHidden()) {
					//do nothing
				}
				else {
					pickup.DeregisterWithPlayer(NetworkedPlayer.myPlayer);
					pickup.gameObject.SetActive(false);
				}
			}
			// prompt5 stays up through stages 9 and 10 while its two parts swap, and it closes at
			// stage 11.
			prompt5.SetActive(true);
			prompt5_a.SetActive(true);
			SoundManager.PlaySound2D(GameSound.Menu_Switch, 1f);
			UIManager.Instance().HideGameplayUI();
			InputManager.Freeze();
			break;
		case 10:
			prompt5_a.SetActive(false);
			prompt5_b.SetActive(true);
			SoundManager.PlaySound2D(GameSound.Menu_Switch, 1f);
			// Input stays frozen here while the arena-wide loot drops over several frames.
			StartCoroutine(DropTutorialLoot());
			break;
		case 11:
			playerCounter.SetActive(true);
			//spawn the ai around the arena and start the match
			Vector2 center = Arena.Current().WorldPositionToNormalizedPosition(NetworkedPlayer.myPlayer.transform.position);
			Vector2 corrected;
			foreach(AIPlayer aiPlayer in FindObjectsOfType<AIPlayer>()) {
				if(aiPlayer != null && aiPlayer.photonView != null) {
					aiPlayer.SetSpawnPosition(Arena.Current().NormalizedPositionToWalkablePosition(center + new Vector2(Random.Range(0.1f, 0.2f) * (Random.Range(0, 2) == 0 ? 1 : -1), Random.Range(0.1f, 0.2f) * (Random.Range(0, 2) == 0 ? 1 : -1)), out corrected, E_NAV_GROUP.SMALL));
					// aiPlayer is already non-null here, so the type test always holds and DoSpawn
					// is sent to the master client.
					if(!(aiPlayer is AIPlayer))
						aiPlayer.photonView.RPC("DoSpawn", aiPlayer.photonView.owner);
					else
						aiPlayer.photonView.RPC("DoSpawn", PhotonNetwork.masterClient);
				}
			}
			prompt5.SetActive(false);
			SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
			UIManager.Instance().ShowGameplayUI();
			InputManager.Unfreeze();
			// Caps the AI match at 180 seconds. OnAILeft and EndMatch can end it sooner.
			StartCoroutine(WaitThenDo(180f,
				delegate()
				{
					if(tutorialStep == 11) {
						AdvanceTutorial(11);
					}
				}
			));
			break;
		case 12:
			//kill the AIPlayers
			foreach(AIPlayer aiPlayer in FindObjectsOfType<AIPlayer>()) {
				// Kills every remaining AI on all clients through the Die RPC.
				aiPlayer.photonView.RPC("Die", PhotonTargets.All, Vector3.zero, 0f);
			}
			//update the UI
			prompt6.SetActive(true);
			// Chooses between the first-time and the repeat end message.
			if(GameController.HasDoneTutorial()) {
				firstTutObj.SetActive(false);
				otherTutObj.SetActive(true);
			}
			else {
				firstTutObj.SetActive(true);
				otherTutObj.SetActive(false);
			}
			if(!playedEndSound) {
				SoundManager.PlaySound2D(GameSound.Gameplay_MatchEnd, .5f);
				playedEndSound = true;
			}
			UIManager.Instance().HideGameplayUI();
			InputManager.Freeze();
			break;
		case 13:
			UIManager.Instance().ShowGameplayUI();
			prompt6.SetActive(false);
			// Completion is read before it is set. A first-time player then goes on to a real
			// match (goPlay true), while a repeat player returns to the start menu.
			bool hadDoneTutorial = GameController.HasDoneTutorial();
			GameController.SetDoneTutorial();
			MissionsManager.Instance().ProgressMissions(MissionGoal.PLAY_TUTORIAL, 1);
			QuitTutorial(!hadDoneTutorial);
			break;
		}
	}
	
	/// <summary>
	/// The empty pause and focus overrides keep the base class's handling from running during the
	/// tutorial.
	/// </summary>
	protected override void OnApplicationPause(bool pause) {
	}

	protected override void OnApplicationFocus(bool focus) {
	}
		
	/// <summary>
	/// Accepted only at stage 11, where it moves the tutorial to the end screen. It is ignored at
	/// any other stage.
	/// </summary>
	public override void EndMatch() {
		//just go to next stage
		AdvanceTutorial(11);
	}
	
	//goPlay is whether to join a game or just return to the menu
	public void QuitTutorial(bool goPlay) {
		// Teardown runs in this order: leave the room, purge the pools, run CleanUp, then destroy
		// every networked player. Only after that does control go either to the empty scene and
		// start menu, or to matchmaking.
		PhotonNetwork.LeaveRoom(true);
		ObjectPoolManager.Instance.Purge();
		CleanUp();
		foreach(NetworkedPlayer np in FindObjectsOfType<NetworkedPlayer>()) {
			Destroy(np.gameObject);
		}
		if(!goPlay) {
			Application.LoadLevel("Empty");
			// The menu opens one frame later, after the scene switch has been issued.
			StartCoroutine(WaitThenOpenStartMenu());
		}
		else {
			SoundManager.PlaySound2D(GameSound.Menu_TitleSound, 1f);
			StartCoroutine(WaitThenJoinRandomGame());
		}
	}
	
	/// <summary>
	/// Polls every frame for up to 5 seconds until the client is back in the lobby after leaving
	/// the room. If it arrives, it starts a random match and logs the match count. If not, it tears
	/// down the camera and falls back to the start menu.
	/// </summary>
	IEnumerator WaitThenJoinRandomGame() {
		const float MAX_WAIT_TIME = 5f;
		float timeout = Time.time + MAX_WAIT_TIME;
		while(!PhotonNetwork.insideLobby && Time.time < timeout) {
			yield return null;
		}
		if(PhotonNetwork.insideLobby) {
			NetworkManagerTorrinex.Instance().JoinRandomGame(false, MatchmakingMode.FillRoom, null);
			Dictionary<string, object> customData = new Dictionary<string, object>();
			customData.Add("matchNum", GameController.matchesRun);
			AnalyticsManager.CustomEvent("InitiatedJoinMatch", customData);
		}
		else {
			Camera gameCamera = GameCamera.Instance();
			if(gameCamera != null) {
				gameCamera.GetComponent<GameCamera>().TearDown();
			}
			Application.LoadLevel("Empty");
			MenusManager.Instance().OpenMenu(MenuType.START);
		}
	}
	
	IEnumerator WaitThenOpenStartMenu() {
		yield return null;
		MenusManager.Instance().OpenMenu(MenuType.START);
	}
	
	/// <summary>
	/// When the last AI leaves during stage 11, the end screen follows one second later. The
	/// delegate has no stage check because AdvanceTutorial(11) ignores the call once the stage has
	/// moved on.
	/// </summary>
	public override void OnAILeft(AIPlayer aiPlayer) {
		base.OnAILeft(aiPlayer);
		if(tutorialStep == 11 && FindObjectsOfType<AIPlayer>().Length == 0) {
			//wait one second and advance the tutorial
			StartCoroutine(WaitThenDo(1f,
				delegate()
				{
					AdvanceTutorial(11);
				}
			));
		}
	}

	/// <summary>
	/// The player spawns at startPosition after a fixed 3.5-second countdown, with the UI given the
	/// time remaining against waitTime.
	/// </summary>
	protected override IEnumerator StartMatch(float waitTime, float totalTime) {
		NetworkedPlayer.SetMySpawnPosition(startPosition.position);
		float startWait = Time.time;
		float endWait = Time.time + 3.5f;
		while(Time.time < endWait) {
			UIManager.Instance().UpdateCountdownTimer(endWait - Time.time, waitTime);
			yield return null;
		}
		CreateAIs(4, false);
		NetworkedPlayer[] playersArray = FindObjectsOfType<NetworkedPlayer>();
		for(int i = 0; i < playersArray.Length; i++) {
			NetworkedPlayer player = playersArray[i];
			// AIs are excluded from spawning here and wait in place until stage 11 sends their
			// DoSpawn.
			if(player != null && !(player is AIPlayer) && player.photonView != null) {
				if(!(player is AIPlayer))
					player.photonView.RPC("DoSpawn", player.photonView.owner);
				else
					player.photonView.RPC("DoSpawn", PhotonNetwork.masterClient);
			}
		}
		// Counts the humans in the room plus the AIs that exist. For example, one human and four
		// AIs give 5.
		totalPlayers = PhotonNetwork.room.PlayerCount + FindObjectsOfType<AIPlayer>().Length;
		matchStarted = true;
	}

	/// <summary>
	/// Scatters 50 loot items at uniformly random walkable points across the whole arena, each
	/// dropped 0.5 units above the ground.
	/// </summary>
	IEnumerator DropTutorialLoot() {
		// One ammo count is rolled for the whole run with weights 1:4:1. That gives 0 with
		// probability 1/6, 1 with 4/6 and 2 with 1/6, and every non-melee weapon gets that many
		// ammo pickups.
		int numExtraDrops = 50;
		//random number of ammos for a weapon
		int numAmmos = Util.WeightedChoice(new float[] { 1f, 4f, 1f },
			new int[] {
				0,
				1,
				2
			}
		);
		for(int i = 0; i < numExtraDrops; i++) {
			//drop items in batches of 10
			if(i % 10 == 1) {
				// The pause falls at i = 1, 11, 21, 31 and 41. Item 0 drops alone, then come
				// batches of ten, and the last batch holds nine, for five pauses of about 0.25
				// seconds in all.
				yield return new WaitForSeconds(0.05f);
			}
			//random wep now
			//get rarity
			Rarity rarity = Util.WeightedChoice(new float[] {
					ServerSideSettings.CurrentSettings().extra_commonDropRate,
					ServerSideSettings.CurrentSettings().extra_uncommonDropRate,
					ServerSideSettings.CurrentSettings().extra_rareDropRate
				},
				new Rarity[] {
					Rarity.COMMON,
					Rarity.UNCOMMON,
					Rarity.RARE
				}
			);
			LootArea.LootType type = Util.WeightedChoice(new float[] {
					ServerSideSettings.CurrentSettings().extra_weaponDropRate,
					ServerSideSettings.CurrentSettings().extra_clothingDropRate,
					ServerSideSettings.CurrentSettings().extra_consumableDropRate
				},
				new LootArea.LootType[] {
					LootArea.LootType.WEAPONS,
					LootArea.LootType.CLOTHING,
					LootArea.LootType.CONSUMABLES
				}
			);
			Vector2 corr;
			switch(type) {
			case LootArea.LootType.WEAPONS: {
				WeaponPickup weaponPickup = WeaponPickup.CreateRandom(rarity);
				weaponPickup.Drop(
					this.NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)), out corr, false) + Vector3.up * .5f, 
					(Random.Range(0, 2) == 0 ? Quaternion.identity : Quaternion.Euler(Vector3.forward * 180f)) * Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)),
					false
				);
				//maybe give it ammo
				if(weaponPickup.GetGunType() != Weapon.Type.MELEE) {
					for(int ai = 0; ai < numAmmos; ai++) {
						// Ammo lands 0.7 to 1.5 units from its weapon in a random direction.
						// NavMesh.Raycast returns true when the path between the points crosses a
						// nav-mesh edge, and such spots are skipped.
						Vector3 dropPos = weaponPickup.transform.position + Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward * Random.Range(0.7f, 1.5f);
						AmmoPickup ammoPickup = AmmoPickup.Create(weaponPickup.GetGunType(), false);
						NavMeshHit hit;
						if(NavMesh.Raycast(weaponPickup.transform.position, dropPos, out hit, NavMesh.AllAreas)) {
							//discard, inside a wall
							continue;
						}
						ammoPickup.Drop(dropPos + Vector3.up * 0.25f, Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)), false);
					}
				}
				break;
			}
			case LootArea.LootType.CLOTHING: {
				//drop random clothing
				ClothingPickup clothingPickup = ClothingPickup.CreateRandom(rarity, Clothing.Type.COUNT);
				clothingPickup.Drop(
					this.NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)), out corr, false) + Vector3.up * .5f, 
					Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)),
					false
				);
				break;
			}
			case LootArea.LootType.CONSUMABLES:
				// Consumables are split first into ammo or health by server weights, and ammo is
				// then split into light, medium or heavy by the SMG, shotgun and rifle rates.
				int choice = Util.WeightedChoice(new float[] { ServerSideSettings.CurrentSettings().ammoDropRate, ServerSideSettings.CurrentSettings().healthDropRate },
					new int[] {
						0,
						1
					}
				);
				switch (choice) {
				case 0:
					Weapon.Type ammoType = Util.WeightedChoice(new float[] { ServerSideSettings.CurrentSettings().smgDropRate, ServerSideSettings.CurrentSettings().shotgunDropRate, ServerSideSettings.CurrentSettings().rifleDropRate },
						new Weapon.Type[] {
							Weapon.Type.LIGHT,
							Weapon.Type.MEDIUM,
							Weapon.Type.HEAVY
						});
					AmmoPickup ammoPickup = AmmoPickup.Create(ammoType, false);
					ammoPickup.Drop(
						this.NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)), out corr, false) + Vector3.up * .5f, 
						Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)),
						false
					);
					break;
				case 1:
					HealthPickup healthPickup = HealthPickup.Create();
					healthPickup.Drop(
						this.NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)), out corr, false) + Vector3.up * .5f, 
						Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)),
						false
					);
					break;
				}
				break;
			}
		}
	}
}
