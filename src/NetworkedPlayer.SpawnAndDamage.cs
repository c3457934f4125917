/*
 * Builds a networked player's body from JSON setup data, places the player in the level when it
 * spawns, and handles hits, death and loot drops through Photon RPCs. SetUpPlayer must run before
 * a spawn can take effect, because SpawnRPC waits for the body it creates. Spawn runs on the
 * owning client, moves the transform and broadcasts SpawnRPC so remote copies snap to the same
 * pose; OnPhotonPlayerConnected replays that to late joiners. HitCheck and MeleeHitCheck show hit
 * feedback on every client, but only the owner subtracts health, and at zero health the owner
 * broadcasts Die and reports the kill. Die clears state, fills a crate with carried items and asks
 * the arena to drop it. The methods share the hasSpawned, isDead, health, healthTarget, avgDmg and
 * body fields.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Photon;
using System.Collections.Generic;
using System;

public partial class NetworkedPlayer : PunBehaviour
{
    #region Setup

    // Called to setup player from network data
    [PunRPC]
    protected void SetUpPlayer(string jsonSetup, bool show)
    {
        // If parsing yields null, headId keeps whatever value it already had and the name
        // assignments below are skipped.
        PlayerSetupInfo info = JsonUtility.FromJson<PlayerSetupInfo>(jsonSetup);
        if (info != null)
        {
            headId = info.headId;

            // The pair of checks photonView.isMine and AiPhotonViewId() < 0 is used throughout
            // this class to pick out the locally controlled human player; only that player stores
            // its head in the static field.
            if (photonView.isMine && AiPhotonViewId() < 0)
            {
                staticHeadId = headId;
            }
            // AI players take their display name from the setup data and humans take the Photon
            // owner's nickname; assigning this.name also renames the GameObject.
            if (this is AIPlayer)
            {
                ((AIPlayer)this).fakeName = info.name;
                this.name = info.name;
            }
            else
            {
                this.name = photonView.owner.NickName;
            }
        }

        // instantiate body part prefabs, attach transform to player, and report emblem to healthbar
        Head head = Head.Create (headId);
        // The head creates its matching body, and the head is then rigged onto that body.
        body = head.CreateBody();
        body.RigHead(head);

        body.transform.position = this.transform.position;
        // Parenting the body makes it follow every later move of the player's transform, including
        // the spawn positions set below.
        body.transform.parent = this.transform;

        // show human appropriately
        body.InitVisibility();
        // The true argument lets GetComponentInChildren find a renderer even while the body is
        // hidden, so the shadow is created whether or not the player is shown yet.
        ShadowsManager.CreateShadow(body.bodyPivot.GetComponentInChildren<Renderer>(true), true, 1f);

        // The fire effect is moved under the body pivot so it turns with the body rather than with
        // the root transform.
        this.fireEffect.transform.parent =  body.bodyPivot;

        rightArmTransform = body.RightArmPivot();

        // do emote
        if (info.emoteType >= 0)
        {
            // A negative emoteType means no emote, so the effect and the emote button are only set
            // up for zero or above.
            selectedEmote = info.emoteType;
            emoteEffect = body.RigEmoteEffect(PrefabFactory.Instance.GetEmoteEffect(info.emoteType));
            if (this == myPlayer)
            {
                UIManager.Instance().SetUpEmoteButton(PrefabFactory.Instance.GetEmoteSprite(selectedEmote));
            }
        }

        emblemId = info.emblemId;
        healthBar.SetEmblem(emblemId);
        // The coroutine keeps the health bar placed over the head until the head transform is
        // destroyed.
        StartCoroutine(LockHealthBar(head.transform));

        this.body.RigAimUpPivot();

        // Every player starts with the melee weapon equipped.
        equipGunWithDescriptor(meleeDescriptor, true);

        // optionally hide the player if the real player
        if (!show)
        {
            // A hidden player becomes visible later, when Spawn or SpawnRPC calls Show.
            Hide();
        }

        if (UIManager.Instance() != null)
        {
            UIManager.Instance().RefreshPlayerList(MatchManager.Instance().ScoresList());
        }

        if (body != null)
        {
            fireEffect.SetAttackOrigin(body.attackTransform);
        }

        RegisterColliders();

        // Real values are read only for a human whose Photon properties hold both keys; a human
        // missing either key falls into the same fake path as AI.
        if (!(this is AIPlayer) && photonView.owner.CustomProperties.ContainsKey("level") && photonView.owner.CustomProperties.ContainsKey("trophies"))
        {
            trophies = (int)photonView.owner.CustomProperties["trophies"];
            level = (int)photonView.owner.CustomProperties["level"];
        }
        else
        {
            // Fake trophies and level for AI
            trophies = TrophyRoadManager.FakeTrophies(info.headId, info.emblemId, info.emoteType);
            // Level scales linearly from 1 to 5 across 0 to 100 trophies: 50 trophies gives
            // InverseLerp 0.5, Lerp 3, level 3; 25 gives 2.0, which rounds to 2; 100 or more gives
            // 5 and 0 or less gives 1.
            level = Mathf.RoundToInt(Mathf.Lerp(1, 5, Mathf.InverseLerp(0f, 100f, (float)trophies)));
        }

        // Called last so the cached info includes the trophies and level set just above.
        UpdateCachedInfo();
    }

    /// <summary>
    /// Runs once per frame; when the head is destroyed, Unity's null check on the transform ends
    /// the loop.
    /// </summary>
    IEnumerator LockHealthBar(Transform target)
    {
        // make sure the healthbar always is facing towards the invisible camera behind you
        while (target != null)
        {
            healthBar.transform.forward = Util.DefaultHealthBarForward();
            healthBar.transform.position = target.position + Util.DefaultHealthBarOffset();
            yield return null;
        }
    }

    #endregion
    #region Spawn

    public Body GetBody()
    {
        return body;
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // Only a player that is alive in the level is replayed to the newcomer, and the two RPCs
        // are sent to that one player alone.
        if (hasSpawned && !isDead)
        {
            // The body rotation falls back to identity if the body is not built yet.
            photonView.RPC("SpawnRPC", newPlayer, transform.position, body == null || body.bodyPivot == null ? Quaternion.identity : body.bodyPivot.rotation);
            photonView.RPC("SetWeaponType", newPlayer, (int)weaponType);
            // Sending at once pushes both RPCs out now instead of waiting for the next regular
            // network send.
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMaster)
    {
        base.OnMasterClientSwitched(newMaster);
        // Counts every master client change seen by this object.
        masterClientsSwitched++;
    }

    /// <summary>
    /// Fades volume toward zero at one unit per second, so a source at volume 0.6 goes silent in
    /// about 0.6 seconds, then stops it; it returns at once if the source is missing or not
    /// playing.
    /// </summary>
    private IEnumerator StopAudioSource(AudioSource a)
    {
        if (a == null || !a.isPlaying) yield break;
        while (a != null && a.volume > 0f)
        {
            a.volume = Mathf.MoveTowards(a.volume, 0f, 1f * Time.deltaTime);
            yield return null;
        }

        if (a != null)
        {
            a.Stop();
        }
    }

    /// <summary>
    /// The random yaw is rolled on every client that receives the RPC, but only the owner goes on
    /// to spawn with it.
    /// </summary>
    [PunRPC]
    protected void DoSpawn()
    {
        // generate a random rotation for them to face
        spawnRotation = Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f);

        // only spawn if this player is ours
        if (photonView != null && photonView.isMine)
        {
            Spawn();
        }
    }

    [PunRPC]
    protected void DoSpawnWithPosition(Vector3 pos)
    {
        if (photonView != null && photonView.isMine)
        {
            // The local human's position goes into mySpawnPosition and any other owned player's
            // into nextSpawnPosition, matching the two branches in Spawn.
            if (this == myPlayer)
            {
                SetMySpawnPosition (pos);
            }
            else
            {
                SetSpawnPosition(pos);
            }
            // Faces the player toward the world origin on the horizontal plane; for example, pos
            // (10, 0, 0) yields a forward of -X.
            spawnRotation = Quaternion.LookRotation(new Vector3(-pos.x, 0f, -pos.z));
            Spawn();
        }
    }

    /// <summary>
    /// Loops for as long as the coroutine lives, checking about every three seconds whether the
    /// owner still lacks a crate and creating drops if so.
    /// </summary>
    IEnumerator GuaranteeCrate()
    {
        while (true)
        {
            yield return Util.WaitForSeconds(3f, 0.1f);
            if (photonView.isMine)
            {
                if (Crate() == null)
                {
                    MakeDrops();
                }
            }
        }
    }

    // spawns the player inside the level
    protected virtual void Spawn()
    {
        // Spawn takes effect only once per life: an already spawned or dead player returns here.
        if (hasSpawned || isDead) return;
        if (hasSpawned && !isDead) return;

        // The crate watcher is started only when no crate is assigned at spawn time.
        if (photonView.isMine && crate == null)
        {
            StartCoroutine(GuaranteeCrate());
        }

        // only actually move the local character
        // give the real character a random spawn position
        if (photonView.isMine && AiPhotonViewId() < 0)
        {
            // Only the local human forces the match into its started state.
            MatchManager.Instance().ForceMatchStarted();

            if (receivedBonusGun)
            {
                // The saved bonus-gun key is removed once receivedBonusGun is set.
                PlayerPrefs.DeleteKey("StartBonusDescriptor");
            }

            // move the player
            transform.position = mySpawnPosition;
            
            // alert the UIManager that we are spawned and ready to take input
            UIManager.Instance().ShowMiniMap();
        }
        else
        {
            // AI and other owned players use the position stored by DoSpawnWithPosition.
            transform.position = nextSpawnPosition;
        }
        
        if (body != null && body.legsPivot != null && body.bodyPivot != null && body.headPivot != null)
        {
            // The three pivots are turned together and only when all of them exist, so legs, body
            // and head start facing the same way.
            body.legsPivot.rotation = body.bodyPivot.rotation = body.headPivot.rotation = spawnRotation;
        }

        if (body != null && body.legsPivot != null)
        {
            // Matching targetLegDirection to the legs stops the legs from turning toward a stale
            // direction right after spawning.
            targetLegDirection = body.legsPivot.forward;
        }

        if (photonView != null)
        {
            // Other clients receive nextSpawnPosition with identity rotation whichever position
            // was applied above.
            photonView.RPC("SpawnRPC", PhotonTargets.Others, nextSpawnPosition, Quaternion.identity);
            PhotonNetwork.SendOutgoingCommands();
        }

        hasSpawned = true;
        isDead = false;
        PhotonNetwork.FetchServerTimestamp();

        // Movement and attack offsets are cleared so nothing carries over from before the spawn.
        moveOffset = attackOffset = Vector3.zero;
        moveDirection = Vector3.zero;
        lastPos = transform.position;

        if (UIManager.Instance() != null)
        {
            if (this == myPlayer)
            {
                // hide panel only after we are definitely sure we have spawned
                UIManager.Instance().HideStartPanel();
            }
        }

        Show();

        if (!(this is AIPlayer))
        {
            StartCoroutine(WaitThenCapture(1f));
        }

        if (photonView != null)
        {
            PhotonNetwork.SendOutgoingCommands();
        }

        // Seeding the synced pose with the spawn pose gives network interpolation a correct
        // starting point.
        this.syncedPosition = transform.position;

        if (body != null && body.bodyPivot != null)
        {
            this.syncedBodyRotation = body.bodyPivot.rotation;
        }
        else
        {
            this.syncedBodyRotation = Quaternion.identity;
        }

        AnimTransition(AnimationState.IDLE);

        HealthUI.SetTrigger("FadeIn");
    }

    IEnumerator WaitThenCapture(float waitTime)
    {
        yield break;
    }

    [PunRPC]
    protected void SetWeaponType(int wt)
    {
    }

    /// <summary>
    /// Polls each frame until the body exists or timeout seconds pass; with a 5 second timeout it
    /// gives up at Time.time + 5 and the spawn is dropped if the body never appears.
    /// </summary>
    IEnumerator WaitThenSpawnRPC(Vector3 position, Quaternion rotation, float timeout)
    {
        float timeoutTime = Time.time + timeout;
        while (body == null && Time.time < timeoutTime)
        {
            yield return null;
        }

        if (body != null)
        {
            SpawnRPC(position, rotation);
        }
    }

    // instantly spawn without showing
    [PunRPC]
    protected void SpawnRPC (Vector3 position, Quaternion rotation)
    {
        // SpawnRPC can arrive before SetUpPlayer has built the body, so the call is retried later
        // instead of touching a null body.
        if (this.body == null)
        {
            StartCoroutine(WaitThenSpawnRPC(position, rotation, 5f));
            return;
        }
        
        // Only remote copies take the received pose, because the owner already moved itself in
        // Spawn; Show runs on both.
        if (!photonView.isMine)
        {
            this.transform.position = position;
            this.syncedPosition = position;

            // instantly rotate body
            if (this.body.bodyPivot != null) this.body.bodyPivot.rotation = rotation;
            this.syncedBodyRotation = rotation;
            if (body.legsPivot != null && body.bodyPivot != null && body.headPivot != null)
            {
                body.legsPivot.rotation = body.bodyPivot.rotation = body.headPivot.rotation = rotation;
            }

            if (body.legsPivot != null)
            {
                targetLegDirection = body.legsPivot.forward;
            }

            hasSpawned = true;
            isDead = false;
            moveDirection = Vector3.zero;
            lastPos = transform.position;

            AnimTransition(AnimationState.IDLE);


            HealthUI.SetTrigger("FadeIn");
        }
        Show();
    }

    #endregion
    #region Die

    [PunRPC]
    public void Die(Vector3 direction, float damage)
    {
        // Zone damage effects are switched off first so they don't remain on the dead player.
        PlayOutOfZoneEffect(-1);
        zoneDamage0.gameObject.SetActive(false);
        zoneDamage1.gameObject.SetActive(false);
        zoneDamage2.gameObject.SetActive(false);

        // detach from dino if on one
        if (photonView.isMine && photonView != null && IsOnDino() && currentDino.photonView != null)
        {
            // call locally or your photon will already be gone
            photonView.RPC("DismountDino", PhotonTargets.All,
                transform.position,
                (body == null || body.bodyPivot == null ? Quaternion.identity : body.bodyPivot.rotation),
                this.transform.position,
                Quaternion.identity,
                (baseDinoObj == null ? 1f : baseDinoObj.health),
                true);
        }

        if (animator != null)
        {
            // The animator is switched off so it no longer drives the body after death.
            animator.enabled = false;
        }

        // recycle weapons
        if (body != null)
        {
            // Weapons with no descriptor, or whose descriptor has a world counterpart id of zero
            // or more, are recycled.
            foreach (Weapon w in body.GetComponentsInChildren<Weapon>())
            {
                if (w.descriptor == null || w.descriptor.worldCounterpartId >= 0)
                {
                    w.Recycle();
                }
            }
        }

        // Work inside this block happens once per death; a repeated Die call only repeats the
        // cleanup before and after it.
        if (!isDead)
        {
            isDead = true;

            // For the local human, FFA and AR matches end after three seconds, and other game
            // types switch to spectating while the team plays on.
            if ((photonView != null && photonView.isMine && AiPhotonViewId() < 0) || (myPlayer != null && this == myPlayer))
            {
                // context could be match is over but we ended the match by winning, forefiting, or being last, etc in 'Die'
                if (MatchManager.Instance().gameType == GameType.FFA || MatchManager.Instance().gameType == GameType.AR)
                {
                    UIManager.Instance().CoverScreen();
                    MenuMatchOverMP.Instance().Populate(MatchManager.Instance().RemainingPlayers(), MatchManager.Instance().TotalPlayers());
                    StartCoroutine(WaitThenEndGame(3f));
                }
                else
                {
                    StartCoroutine(WaitThenSpectate(3f));
                    MatchManager.Instance().WaitForTeamToDie(teammates);
                }
            }

            if(IsFemale())
            {
                SoundManager.PlaySoundAt(GameSound.Gameplay_Player_DieFemale, transform.position);
            }
            else
            {
                SoundManager.PlaySoundAt(GameSound.Gameplay_Player_Die, transform.position);
            }
           
            // Ragdoll force grows with damage taken: damage / footstepPeriod is clamped to 0.1..1
            // and mapped to 0.5..10, so half of footstepPeriod gives 5.25, tiny damage gives at
            // least 1.45, and damage at or above footstepPeriod gives 10.
            DropRagdoll(direction.normalized * Mathf.Lerp(0.5f, 10f, Mathf.Clamp(Mathf.InverseLerp(0f, this.footstepPeriod, damage), 0.1f, 1f)));

            foreach (Weapon w in this.GetComponentsInChildren<Weapon>())
            {
                w.Recycle();
            }

            this.DieStuff(true);

            if (this is AIPlayer)
            {
                ((AIPlayer)this).DoDie();
            }

            if (this == myPlayer)
            {
                // The local player's clothing and guns are stored before the items are dropped
                // below.
                myClothingDescriptors = ClothingDescriptors();
                myGunDescriptors = GunDescriptors();
            }

            // Only the owner fills and drops the crate, so each item is added once even though Die
            // runs on every client.
            if (photonView.isMine && hasSpawned)
            {
                CratePickup crate = Crate();
                if (crate != null)
                {
                    bool addedItem = false;

                    // The default melee weapon is never dropped.
                    if (meleeDescriptor!=null && meleeDescriptor != Weapon.defaultDescriptor)
                    {
                        crate.photonView.RPC("AddPickup", PhotonTargets.All, meleeDescriptor.worldCounterpartId);
                    }
                    if ( lightDescriptor != null)
                    {
                        crate.photonView.RPC("AddPickup", PhotonTargets.All, lightDescriptor.worldCounterpartId);
                    }
                    if (mediumDescriptor != null)
                    {
                        crate.photonView.RPC("AddPickup", PhotonTargets.All, mediumDescriptor.worldCounterpartId);
                    }
                    if (heavyDescriptor != null)
                    {
                        crate.photonView.RPC("AddPickup", PhotonTargets.All, heavyDescriptor.worldCounterpartId);
                    }
                    if (headDescriptor != null)
                    {
                        crate.photonView.RPC("AddPickup", PhotonTargets.All, headDescriptor.worldCounterpartId);
                    }
                    if (bodyDescriptor != null)
                    {
                        crate.photonView.RPC("AddPickup", PhotonTargets.All, bodyDescriptor.worldCounterpartId);
                    }
                    if (legsDescriptor != null)
                    {
                        crate.photonView.RPC("AddPickup", PhotonTargets.All, legsDescriptor.worldCounterpartId);
                    }
                    if (feetDescriptor != null)
                    {
                        crate.photonView.RPC("AddPickup", PhotonTargets.All, feetDescriptor.worldCounterpartId);
                    }

                    // Each pass moves the first health pickup id into the crate; with 2 health
                    // packs and 3 ids, two are dropped and one id is left in the list.
                    while (healthPacks > 0 && healthPickupIds.Count > 0)
                    {
                        int drop = healthPickupIds[0];
                        crate.photonView.RPC("AddPickup", PhotonTargets.All, drop);
                        healthPacks--;
                        healthPickupIds.Remove(drop);
                        addedItem = true;
                    }

                    // Grenades are drained the same way but do not set addedItem, so they never
                    // suppress the fallback health drop.
                    while (grenades > 0 && grenadePickupIds.Count > 0)
                    {
                        int drop = grenadePickupIds[0];
                        crate.photonView.RPC("AddPickup", PhotonTargets.All, drop);
                        grenades--;
                        grenadePickupIds.Remove(drop);
                    }

                    // A fallback health pickup is added only when no health pack was dropped and
                    // healthDropId is not -1.
                    if (!addedItem && healthDropId != -1)
                    {
                        Util.LogFormat("Player {0} dropping health in crate", base.name);
                        crate.photonView.RPC("AddPickup", PhotonTargets.All, healthDropId);
                    }

                    // Tells the crate which of the three gun slots held a weapon.
                    this.crate.photonView.RPC("SetAmmo", PhotonTargets.All, lightDescriptor != null, mediumDescriptor != null, heavyDescriptor != null);

                    // The crate is dropped half a unit above the player with a random yaw,
                    // identified by its view id.
                    Arena.Current().photonView.RPC("DropCratePickup", PhotonTargets.All, transform.position + Vector3.up * 0.5f, Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0), crate.photonView.viewID);
                }
            }
        }

        if (fireEffect != null)
        {
            fireEffect.StopEffect();
            fireEffect.enabled = false;
        }

        // Hiding and leaving the match run on every call, even when the player was already dead.
        this.Hide();

        // let MatchManager know
        MatchManager.Instance().RemoveNetworkedPlayer(this);
    }

    /// <summary>
    /// After the delay the local player is killed, the spectate canvas is shown and the match
    /// manager switches to spectating.
    /// </summary>
    IEnumerator WaitThenSpectate(float waitTime)
    {
        yield return Util.WaitForSeconds(waitTime);
        
        myPlayer.KillSelf();

        // enable spectate panel
        UIManager.Instance().ShowSpectateCanvas(2f);

        MatchManager.Instance().GoSpectate();
    }

    /// <summary>
    /// A withError of zero or more also shows the join-fail prompt with that code; the match ends
    /// after waitTime seconds of scaled time.
    /// </summary>
    IEnumerator WaitThenEndGame(float waitTime, int withError = -1)
    {
        if (!MatchManager.isInTutorial)
        {
            // The match-end sound is skipped during the tutorial.
            SoundManager.PlaySound2D(GameSound.Gameplay_MatchEnd);
        }

        if (hasSpawned)
        {
            // Gameplay UI is hidden only if the player had spawned.
            UIManager.Instance().HideGameplayUI();
        }

        if (withError >= 0)
        {
            ConnectionOverlay.Instance().ShowJoinFailPrompt(withError);
        }

        yield return new WaitForSeconds(waitTime);
        DebugCanvas.LogFormat("NetworkedPlayer WaitThenEndGame");
        MatchManager.Instance().EndMatch();
    }

    /// <summary>
    /// Unscaled delta time is used because scaled delta shrinks along with timeScale; at 60 fps
    /// each frame cuts timeScale by about 8 percent.
    /// </summary>
    IEnumerator SlowTimeScaleThenEnd()
    {
        UIManager.Instance().HideGameplayUI();

        while (Time.timeScale != 0)
        {
            Time.timeScale = Mathf.Lerp(Time.timeScale, 0f, 5f * Time.unscaledDeltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Virtual hook for death cleanup: returns the animation to idle and stops the fire effect's
    /// coroutines.
    /// </summary>
    protected virtual void DieStuff(bool destroy = false)
    {
        AnimTransition(AnimationState.IDLE);

        if (fireEffect != null)
        {
            fireEffect.StopAllCoroutines();
        }
    }

    /// <summary>
    /// Stop is repeated every frame until the system reports it is no longer playing, clearing
    /// particles each time if asked.
    /// </summary>
    IEnumerator StopParticleSystem(ParticleSystem p, bool clearParticles)
    {
        p.Stop();

        if (clearParticles)
        {
            p.Clear();
        }

        while (p.isPlaying)
        {
            p.Stop();

            if (clearParticles)
            {
                p.Clear();
            }

            yield return null;
        }
    }

    #endregion
    #region Hitcheck

    /// <summary>
    /// Only the local human's counter changes, and by one per call.
    /// </summary>
    [PunRPC]
    protected void GiveCoins(int numCoins)
    {
        if (photonView.isMine && AiPhotonViewId() < 0)
        {
            MenuMatchOverMP.xpCoins++;
        }
    }

    /// <summary>
    /// The current health is the lower bound of the clamp, so adding health can't reduce it; health
    /// 80, max 100 and amount 30 give 100.
    /// </summary>
    public void AddHealth(float amount)
    {
        if (!isDead && amount > 0f)
        {
            health = Mathf.Clamp(health + amount, health, maxHealth);
        }
    }

    /// <summary>
    /// Riding a live dino routes damage through the dino first: a killing hit broadcasts a
    /// dismount, credits a human shooter with the dino kill and returns 0, so the rider takes
    /// nothing from that hit; otherwise the rider takes the bodyDamage the dino passes back.
    /// Without a dino, the full damage is returned.
    /// </summary>
    protected float DoDinoDamage (float baseDamage, int shooterId = -1, int shooterAiPhotonViewId = 0)
    {
        if (IsOnDino() && baseDinoObj.health > 0f)
        {
            // dino absorbs the damage first
            float bodyDamage;
            if (baseDinoObj.Damage(baseDamage, out bodyDamage))
            {
                // death, dismount
                photonView.RPC("DismountDino", PhotonTargets.All,
                   transform.position,
                   (body == null || body.bodyPivot == null ? Quaternion.identity : body.bodyPivot.rotation),
                   this.transform.position,
                   (body == null || body.bodyPivot == null ? Quaternion.identity : body.bodyPivot.rotation),
                   0f,
                   false);
                if (shooterId >= 0 && shooterAiPhotonViewId < 0)
                {
                    MatchManager.Instance().photonView.RPC("KilledDino", PhotonTargets.All, shooterId, shooterAiPhotonViewId);
                }

                return 0;
            }

            return bodyDamage;
        }
        else
        {
            return baseDamage;
        }
    }

    /// <summary>
    /// Runs on every client: hit visuals come first, then only the owner applies damage and decides
    /// on death.
    /// </summary>
    [PunRPC]
    protected virtual void HitCheck(float damage, Vector3 hitPosition, Vector3 hitDirection, int shooterId, int shooterAiPhotonViewId, Weapon.Effect weaponEffect)
    {
        if (ArMatchManager.inArMode)
        {
            damage *= 1f;
        }

        // Hits on a dead player are ignored, so Die is broadcast at most once from here per life.
        if (isDead) return;

        if (body != null)
        {
            body.TakeDamage(100f, hitDirection);
        }

        // The flash is not shown for the local player's own character, and fireEffect limits how
        // often it shows.
        if (this != myPlayer)
        {
            if (fireEffect == null || fireEffect.CanShowFlash())
            {
                VisibilityController.AddFlash(this, transform.position, 0.1f, 0.03f);

                if (fireEffect != null)
                {
                    fireEffect.LimitFlash();
                }
            }
        }

        // Remote copies stop here; health changes only on the owning client.
        if (!photonView.isMine) return;

        // dino protects you from full damage
        damage = DoDinoDamage(damage, shooterId, shooterAiPhotonViewId);
        
        SlowRunSpeed();
        ApplyWeaponEffect (weaponEffect, shooterId, shooterAiPhotonViewId);

        // make ai weaker against human shooters
        if (this is AIPlayer && shooterAiPhotonViewId < 0 && GameController.difficulty < Difficulty.HARD)
        {
            damage *= 1.5f;
        }

        if (this is AIPlayer && shooterAiPhotonViewId < 0 && TutorialManager.Current() != null)
        {
            damage *= 3f;
        }

        damage *= (1f-damageResistance);

        this.lastHitDirection = hitDirection;

        // avgDmg keeps growing with each hit and is passed to Die, where it scales the ragdoll
        // force.
        avgDmg += damage;

        if (photonView.isMine && AiPhotonViewId() < 0)
        {
            // Only the local human's camera shakes.
            UIManager.Instance().ShakeCamera(0.5f, this.footstepDivisor);
        }

        // Both health and healthTarget drop by the same amount so they stay in step.
        this.health -= damage;
        this.healthTarget -= damage;

        HurtSound();
        lastHitTime = Time.time;

        if (health <= 0f)
        {
            health = 0f;
            healthTarget = 0f;

            // Die goes to all clients, this one included, so every copy hides and removes the
            // player.
            photonView.RPC("Die", PhotonTargets.All, lastHitDirection, avgDmg);

            // allow hitter to get an increment in their score
            PhotonView hitter = PhotonView.Find(shooterId);
            if (hitter != null && MatchManager.Instance() != null)
            {
                // AI players live on the master client, so an AI killer or victim is reported as
                // the master client and a human as its view owner.
                MatchManager.Instance().photonView.RPC("ReportKill", PhotonTargets.All, shooterAiPhotonViewId < 0 ? hitter.owner : PhotonNetwork.masterClient, shooterAiPhotonViewId, AiPhotonViewId() >= 0 ? PhotonNetwork.masterClient : photonView.owner, AiPhotonViewId(), (int)KillType.KILL);
            }
        }
        else
        {
            // Non-lethal hits are reported to teammates except in FFA matches.
            if (MatchManager.Instance().gameType != GameType.FFA)
            {
                ReportHit(shooterId);
            }
        }

        // Flushes the damage results without waiting for the next regular send.
        PhotonNetwork.SendOutgoingCommands();
    }

    /// <summary>
    /// Same flow as HitCheck, plus a hit effect at the struck point and a bite sound for dino
    /// attacks.
    /// </summary>
    [PunRPC]
    protected virtual void MeleeHitCheck(float damage, Vector3 hitPosition, Vector3 hitDirection, int shooterId, int shooterAiPhotonViewId, int effectType, Weapon.Effect weaponEffect)
    {
        if (ArMatchManager.inArMode)
        {
            damage *= 1f;
        }

        if (isDead) return;

        // hitPosition is treated as local to this player and turned into world space for the
        // effect.
        Singleton<EffectsManager>.Instance.CreateEffect((E_EFFECTTYPE)effectType, transform.TransformPoint(hitPosition), Quaternion.identity, this);

        if (body != null)
        {
            body.TakeDamage(100f, hitDirection);
        }

        if (this != myPlayer)
        {
            if (fireEffect == null || fireEffect.CanShowFlash())
            {
                VisibilityController.AddFlash(this, transform.position, 0.1f, 0.03f);

                if (fireEffect != null)
                {
                    fireEffect.LimitFlash();
                }
            }
        }

        if (!photonView.isMine) return;

        // dino protects you from full damage
        damage = DoDinoDamage(damage, shooterId, shooterAiPhotonViewId);

        SlowRunSpeed();

        ApplyWeaponEffect(weaponEffect, shooterId, shooterAiPhotonViewId);

        // make ai weaker against human shooters
        if (this is AIPlayer && shooterAiPhotonViewId < 0 && GameController.difficulty < Difficulty.HARD)
        {
            damage *= 1.5f;
        }

        if (this is AIPlayer && shooterAiPhotonViewId < 0 && TutorialManager.Current() != null)
        {
            damage *= 3f;
        }

        damage *= (1f - damageResistance);

        this.lastHitDirection = hitDirection;

        avgDmg += damage;

        if (photonView.isMine && AiPhotonViewId() < 0)
        {
            UIManager.Instance().ShakeCamera(0.5f, this.footstepDivisor);
        }

        this.health -= damage;
        this.healthTarget -= damage;

        // The dino flag adds a bite sound on top of the throttled pain sound.
        this.HurtSound (weaponEffect == Weapon.Effect.DINO);
        lastHitTime = Time.time;

        if (health <= 0f)
        {
            health = 0f;
            healthTarget = 0f;

            photonView.RPC("Die", PhotonTargets.All, lastHitDirection, avgDmg);

            // allow hitter to get an increment in their score
            PhotonView hitter = PhotonView.Find(shooterId);
            if (hitter != null && MatchManager.Instance() != null)
            {
                MatchManager.Instance().photonView.RPC("ReportKill", PhotonTargets.All, shooterAiPhotonViewId < 0 ? hitter.owner : PhotonNetwork.masterClient, shooterAiPhotonViewId, AiPhotonViewId() >= 0 ? PhotonNetwork.masterClient : photonView.owner, AiPhotonViewId(), (int)KillType.KILL);
            }
        }
        else
        {
            if (MatchManager.Instance().gameType != GameType.FFA)
            {
                ReportHit(shooterId);
            }
        }

        PhotonNetwork.SendOutgoingCommands();
    }

    // used to decide when to send a message to teammates to say we are under attack
    protected void ReportHit(int hittingPlayerId)
    {
        // don't report again if comitted within 2 seconds and hittingplayer is same
        if (hittingPlayerId != lastReportedHittingPlayerId || Time.time >= lastHitReportTime + 2f)
        {
            // tell the master client, so the ai hear, and instruct their teammates if AI
            MatchManager.Instance().photonView.RPC("ReportHit", PhotonTargets.MasterClient, photonView.viewID, hittingPlayerId);

            // The throttle state updates only when a report is sent: the same attacker hitting at
            // t=10 and t=11 sends one report, and another goes out at t=12.
            lastReportedHittingPlayerId = hittingPlayerId;
            lastHitReportTime = Time.time;
        }
    }

    // these are overidden by AIPLayer (it being the player hit by each function) for teammates
    public virtual void InformOfAttackedTeammate (NetworkedPlayer attacker)
    {
    }

    // inform of teammate initiating an attack (used in pvp), and report it to teammates
    // would be overriden by AIPlayer
    public virtual void InformOfAttackingTeammate (NetworkedPlayer target)
    {
    }

    /// <summary>
    /// Pain sounds play only for the local human and then pause for a random 0.5 to 1.5 seconds;
    /// the bite sound ignores that pause.
    /// </summary>
    private void HurtSound(bool isDino = false)
    {
        if (Time.time >= this.nextHurtSound)
        {
            // play a pain sound only for the local real player
            if (photonView.isMine && AiPhotonViewId() < 0)
            {
                if (IsFemale())
                {
                    SoundManager.PlaySoundAt(UnityEngine.Random.Range(0, 2) == 0 ? GameSound.Gameplay_Player_PainFemale_1 : GameSound.Gameplay_Player_PainFemale_2, transform.position);
                }
                else
                {
                    SoundManager.PlaySoundAt(UnityEngine.Random.Range(0, 2) == 0 ? GameSound.Gameplay_Player_Pain_1 : GameSound.Gameplay_Player_Pain_2, transform.position);
                }

                nextHurtSound = Time.time + UnityEngine.Random.Range(0.5f, 1.5f);
            }
        }

        if (isDino)
        {
            // play bite sound
            SoundManager.PlaySoundAt(GameSound.Gameplay_Bite, transform.position);
        }
    }

    #endregion
    #region FireEffect

    /// <summary>
    /// Starting the fire effect also swaps in the shooting head while the body exists.
    /// </summary>
    [PunRPC]
    protected void StartFireEffect()
    {
        fireEffect.StartEffect();
        if (body != null)
        {
            body.ShowShootingHead();
        }
    }

    /// <summary>
    /// Stopping the fire effect also restores the normal head.
    /// </summary>
    [PunRPC]
    protected void StopFireEffect()
    {
        fireEffect.StopEffect();
        if (body != null)
        {
            body.ShowNormalHead();
        }
    }

    #endregion
}
