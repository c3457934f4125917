/*
 * Drives a circular play zone that shrinks in stages. Each stage runs a start countdown, then
 * lerps the wall's centre and radius from lastPosition/lastRadius to nextPosition/nextRadius over
 * timeToShrink seconds, and publishes the result through static fields, global shader values and
 * the minimap. Static helpers read those statics to test, clamp and damage positions. Only the
 * PhotonView owner posts countdown messages, advances stages and picks new targets, and it pushes
 * the full state to other clients through the buffered SyncValues RPC. Per-stage times, radii and
 * damages come from server-side settings with built-in fallbacks, and the tutorial replaces them
 * with fixed tables.
 */
using System;
using Photon;
using UnityEngine;
using UnityEngine.AI;

//we need this to make things update in real-time in edit mode
[ExecuteInEditMode]
public partial class PlayAreaWall : Photon.MonoBehaviour
{
    private float remainingTimeToStart;
    private int stage;
    private UnityEngine.Vector3 lastPosition;
    private float nextRadius;
    public UnityEngine.Vector3 nextPosition;
    public static float playZoneRadius;
    private float lastRadius;
    public static UnityEngine.Vector3 playZoneCenter;
    /// <summary>
    /// Is 0 while waiting and rises to 1 across a shrink. Update treats its first change away from
    /// 0 as the start of a shrink and reaching 1 as the end.
    /// </summary>
    private float interpolationParam;
    private float remainingTimeToShrink;
    public static UnityEngine.Vector3 safeZoneCenter;
    public static float safeZoneRadius;
    private static float[] zoneDamages;
    private float timeToShrink;
    public static bool safeZoneActive;
    private float xzScale;
    public static bool playZoneActive;
    private float prevTime;
    private float radiusMultiplier;
    /// <summary>
    /// Static copy of stage, so the static Damage method can pick a value without an instance.
    /// </summary>
    private static int stage_static;
    /// <summary>
    /// Set once 10 seconds or less of shrinking remain. While it is set, ClosestInside prefers the
    /// safe zone.
    /// </summary>
    private static bool closeToLocking;
    private bool timeShowing;
    private int lastStage;
    private UnityEngine.Vector4 lastSetCenter;
    private float lastSetSqrRadius;
    private float lastInterpolationParam;
    public static PlayAreaWall _instance;
    private bool arModeResolved;
    public bool arMode;
    private int lastSeconds;
    private int lastMinutes;
    private int arViewSize;
    private int arViewSizeTarget;
    private UnityEngine.Vector4 arViewCenter;
    public SafeAreaLine[] safeLines = new SafeAreaLine[0];
    public GameObject[] stages = new GameObject[0];
    public Color outerColor;
    public Color outerWaterColor;
    public Transform safeZoneTransform;
    public Transform arFrameTransform;
    public Transform arPhysicalTransform;
    public Material wallMaterial = new Material((Shader)null);
    public float minRadiusTime;
    /// <summary>
    /// Earliest Time.time at which _GlobalSqrRadius may be written again; see
    /// SetMaterialProperties.
    /// </summary>
    private float nextRadiusTime;
    /// <summary>
    /// A zone damage at or above this value makes ClosestInside treat every request as
    /// safe-zone-only. It is also the fourth entry of the fallback damage table.
    /// </summary>
    private static float bigDamageCutoff = 0.05f;

    public PlayAreaWall()
    {
        // radiusMultiplier is set only here, so Radius returns the table values unscaled.
        radiusMultiplier = 1f;
        lastStage = -1;
        // These seeds differ from any realistic first values, so the first SetMaterialProperties
        // call writes both shader globals.
        lastSetCenter = Vector4.one * 100;
        lastSetSqrRadius = -1;

        arViewSize = 1;
        arViewSizeTarget = 1;
        arViewCenter = Vector4.zero;
    }

    static PlayAreaWall()
    {
        safeZoneActive = false;
        safeZoneCenter = Vector3.zero;
        safeZoneRadius = 0f;
        playZoneActive = false;
        playZoneCenter = Vector3.zero;
        playZoneRadius = 0f;
        stage_static = 0;
        zoneDamages = null;
        closeToLocking = false;
    }

    void Awake()
    {
        // In edit mode this only pushes a centre at the origin and a squared radius of 1,000,000
        // (radius 1000), and it skips registering the instance.
        if (Application.isEditor && !Application.isPlaying)
        {
            SetMaterialProperties(Vector3.zero, 1000000f);

            return;
        }

        _instance = this;


        // AR-only objects are destroyed outright when not in AR mode.
        if (!ArMode())
        {
            if (arFrameTransform != null)
                DestroyImmediate(arFrameTransform.gameObject);

            if (arPhysicalTransform != null)
                DestroyImmediate(arPhysicalTransform.gameObject);
        }

        Shader.SetGlobalVector("_GlobalOuterColor", new Vector4(outerColor.r, outerColor.g, outerColor.b, outerColor.a));
        Shader.SetGlobalVector("_GlobalOuterWaterColor", new Vector4(outerWaterColor.r, outerWaterColor.g, outerWaterColor.b, outerWaterColor.a));
    }

    public static PlayAreaWall Instance()
    {
        return _instance;
    }

    bool ArMode()
    {
        // Reads GameController.arMode once and caches it, so later changes to that flag are not
        // seen here.
        if (!arModeResolved)
        {
            arMode          = GameController.arMode;
            arModeResolved  = true;
        }

        return arMode;
    }

    // Use this for initialization
    void Start()
    {
        // make everything tintable
        Shader.SetGlobalInt("_GlobalAllowTinting", 1);

        if (Application.isEditor && !Application.isPlaying)
            return;

        playZoneActive = false;
        safeZoneActive = false;
        stage = 0;

        if (MatchManager.isInTutorial)
        {
            remainingTimeToStart = TimeToStart(stage);
        }
        else
        {
            // Outside the tutorial the first countdown also covers the match start timer, for
            // example the fallback 90 s plus that timer.
            remainingTimeToStart = TimeToStart(stage) + MatchManager.StartTimerLength();
        }

        interpolationParam = 0f;

        // The zone starts 20 units forward of the wall's placed position, with radius 225 (80 in
        // the tutorial).
        lastPosition = transform.position + Vector3.forward * 20;
        lastRadius   = 225f;

        if (MatchManager.isInTutorial)
            lastRadius = 80f;

        nextRadius = Radius(stage);

        float differenceRadius = lastRadius - nextRadius;

        if (MatchManager.isInTutorial)
            lastPosition = TutorialManager.Current().zoneStartPosition.position;

        // Picks a random heading at a distance between a quarter of the radius drop and the full
        // drop. With fallback radii 225 to 150 the drop is 75, so the new centre lies 18.75 to 75
        // units away and the next circle stays inside the current one.
        if(!MatchManager.isInTutorial)
            nextPosition = lastPosition + (Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0f, 360f), 0)) * Vector3.forward) * UnityEngine.Random.Range(differenceRadius / 4, differenceRadius);
        else
            nextPosition = TutorialManager.Current().zoneStartPosition.position;

        timeToShrink = TimeToShrink(stage);

        remainingTimeToShrink = timeToShrink;

        xzScale = lastRadius;
        // Passes 225 squared even in the tutorial, where lastRadius is 80. Update overwrites it
        // once shrinking begins.
        SetMaterialProperties(new Vector4(lastPosition.x, 0, lastPosition.z, 1f), 225 * radiusMultiplier * (225 * radiusMultiplier));

        HideTime();
    }

    public static bool IsInSafeZone(Vector3 position)
    {
        // A non-positive safe radius counts every position as safe. Distance is measured on X and
        // Z only.
        if (safeZoneRadius <= 0)
            return true;

        Vector3 offset = new Vector3(position.x - safeZoneCenter.x, 0, position.z - safeZoneCenter.z);

        if (offset.magnitude <= safeZoneRadius)
        {
            return true;
        }

        return false;
    }


    public static Vector3 ClosestInside(Vector3 position, bool safeZoneOnly, float radiusMultiplier = 1.0f)
    {
        if (!safeZoneOnly)
        {
            // Escalates to safe-zone-only near the end of a shrink or once damage reaches the
            // big-damage cutoff.
            if (closeToLocking || Damage() >= bigDamageCutoff)
                safeZoneOnly = true;
        }

        if (safeZoneOnly && safeZoneActive)
        {
            if (safeZoneRadius <= 0)
                return position;

            Vector3 offset = new Vector3(position.x - safeZoneCenter.x, 0, position.z - safeZoneCenter.z);

            if (offset.magnitude <= safeZoneRadius * radiusMultiplier)
            {
                return position;
            }
            // Pulls the point one unit inside the edge and keeps its height. For example, with the
            // centre at the origin and radius 20, the point (30, y, 0) becomes (19, y, 0).
            Vector3 returnPosition = safeZoneCenter + offset.normalized * (safeZoneRadius * radiusMultiplier - 1f);
            returnPosition.y = position.y;

            return returnPosition;
        }


        // With no active play zone, or a non-positive radius, the position is returned unchanged.
        if (!playZoneActive)
            return position;

        if (playZoneRadius <= 0)
            return position;

        Vector3 offset2 = new Vector3(position.x - playZoneCenter.x, 0, position.z - playZoneCenter.z);

        if (offset2.magnitude <= playZoneRadius * radiusMultiplier)
        {
            return position;
        }

        Vector3 returnPosition2 = playZoneCenter + offset2.normalized * (playZoneRadius * radiusMultiplier - 1f);
        returnPosition2.y = position.y;

        return returnPosition2;
    }

    public static bool IsInArea(Vector3 position, bool safeZoneOnly)
    {
        // Uses a strict < comparison, so a point exactly on the edge counts as outside, unlike
        // IsInSafeZone, which uses <=.
        if (safeZoneOnly && safeZoneActive)
            return Vector2.Distance(new Vector2(position.x, position.z), new Vector2(safeZoneCenter.x, safeZoneCenter.z)) < safeZoneRadius;

        if (!playZoneActive)
            return true;
        return Vector2.Distance(new Vector2(position.x, position.z), new Vector2(playZoneCenter.x, playZoneCenter.z)) < playZoneRadius;
    }


    public static void DamageAndVolume(Vector3 position, out float damage, out float volume)
    {
        damage = 0;
        volume = 0;

        // Distance is measured on the XZ plane. Damage is applied only outside an active play
        // zone.
        float distance = Vector2.Distance(new Vector2(position.x, position.z), new Vector2(playZoneCenter.x, playZoneCenter.z));

        if ((playZoneActive) && (distance > playZoneRadius))
        {
            damage = Damage();
        }

        if (playZoneActive)
        {
            if (distance > playZoneRadius)
            {
                volume = 1;
            }
            else
            {
                // Volume ramps up over the 15 units inside the wall and is then squared. For
                // example, radius 100 and distance 92.5 gives 0.5, then 0.25. Outside the wall the
                // volume is 1.
                volume = Mathf.Clamp01(Mathf.InverseLerp(playZoneRadius - 15f, playZoneRadius, distance));
                volume = volume * volume;
            }
        }
        else
        {
            volume = 0;
        }
    }

    static float Damage()
    {
        // Loads the server table once and caches it in the static array. The built-in table is
        // used only when the server table is null or empty.
        if ((zoneDamages == null) || (zoneDamages.Length == 0))
        {
            zoneDamages = ServerSideSettings.CurrentSettings().zoneDamages;
        }

        if ((zoneDamages == null) || (zoneDamages.Length == 0))
        {
            zoneDamages = new float[]{
                0.01f,
                0.018f,
                0.025f,
                bigDamageCutoff,
                0.080f,
                0.120f,
                0.200f
            };
        }

        // A stage past the end of the table uses the last value. For example, stage 9 with the
        // seven-entry fallback table gives 0.2.
        if ((stage_static >= 0) && (stage_static < zoneDamages.Length))
        {
            return zoneDamages[stage_static];
        }

        return zoneDamages[zoneDamages.Length - 1];
    }

    bool DidCrossTime(float previous, float next, float value)
    {
        // Fires on the single frame that crosses the threshold downward. For example, previous
        // 120.01 and next 119.99 returns true for 120, and on the following frame previous is
        // already below 120.
        if (previous >= value && next < value)
            return true;
        return false;
    }

    void ShowTime()
    {
        // The guards send each show or hide to the minimap only on a state change, not every
        // frame.
        if (!timeShowing)
            MiniMap.Instance().ShowTime();

        timeShowing = true;
    }

    void HideTime()
    {
        if (timeShowing)
            MiniMap.Instance().HideTime();

        timeShowing = false;
    }

    [PunRPC]
    protected void PlayShrinkSound()
    {
        SoundManager.PlaySound2D(GameSound.Gameplay_Gas_Alarm, 0.5f);
    }

    // Update is called once per frame
    void Update()
    {
        if (Application.isEditor && !Application.isPlaying)
            return;

        // Waiting branch: counts down to the next shrink, or holds when the target circle equals
        // the current one, since then there is nothing to interpolate.
        if (remainingTimeToStart > 0 || (nextPosition == lastPosition && nextRadius == lastRadius))
        {
            if (MatchManager.isInTutorial)
            {
                // In the tutorial the countdown stays frozen until the tutorial allows the zone to
                // run.
                if (!TutorialManager.Current().ShouldDoPlayZone())
                    return;
            }

            prevTime             = remainingTimeToStart;
            remainingTimeToStart -= Time.deltaTime;

            // Send shrink messages for times of interest.
            // We do this super clunky approach to ensure it doesn't miss a time.
            // Can't just poll x == time because no guarantee of ever getting
            // a measurement of that exact time.
            // However, we don't want to cross that check too much.
            // So we check whether we have just passed across that
            // threshold, once.
            // We need to make sure this controller is mine before we can send RPCs.
            if (remainingTimeToStart < 0)
                remainingTimeToStart = 0;
            else if (lastRadius > 0 && photonView.isMine)
            {
                // The else-if chain sends at most one countdown message per frame. Any message
                // also re-sends the full state, buffered so that clients joining later receive a
                // current timer.
                bool sync         = false;

                if (DidCrossTime(prevTime, remainingTimeToStart, 120f))
                {
                    UIManager.Instance().photonView.RPC("PostMessage", PhotonTargets.All, "gr_186", "2", 5f);
                    sync = true;
                }
                else if (DidCrossTime(prevTime, remainingTimeToStart, 90f))
                {
                    UIManager.Instance().photonView.RPC("PostMessage", PhotonTargets.All, "gr_74", "90", 5f);
                    sync = true;
                }
                else if (DidCrossTime(prevTime, remainingTimeToStart, 60f))
                {
                    UIManager.Instance().photonView.RPC("PostMessage", PhotonTargets.All, "gr_186", "1", 5f);
                    sync = true;
                }
                else if (DidCrossTime(prevTime, remainingTimeToStart, 30f))
                {
                    UIManager.Instance().photonView.RPC("PostMessage", PhotonTargets.All, "gr_74", "30", 5f);
                    sync = true;
                }
                else if (DidCrossTime(prevTime, remainingTimeToStart, 10f))
                {
                    UIManager.Instance().photonView.RPC("PostMessage", PhotonTargets.All, "gr_74", "10", 3f);
                    sync = true;
                }
                else if (DidCrossTime(prevTime, remainingTimeToStart, 5f))
                {
                    UIManager.Instance().photonView.RPC("PostMessage", PhotonTargets.All, "gr_74", "5", 3f);
                    sync = true;
                }

                if (sync)
                {
                    photonView.RPC("SyncValues", PhotonTargets.OthersBuffered,
                        interpolationParam, lastPosition, nextPosition, lastRadius, nextRadius, stage, remainingTimeToStart, timeToShrink, remainingTimeToShrink);
                }
            }
        }
        else
        {
            // Computed from the value before this frame's decrement. For example, timeToShrink 15
            // and 5 s remaining gives 0.667. It reaches 1 on the frame after the remaining time is
            // clamped to 0.
            interpolationParam     = Mathf.InverseLerp(timeToShrink, 0f, remainingTimeToShrink);
            prevTime               = remainingTimeToShrink;
            remainingTimeToShrink -= Time.deltaTime;

            if (!closeToLocking && remainingTimeToShrink <= 10f)
                closeToLocking = true;

            if (remainingTimeToShrink < 0)
                remainingTimeToShrink = 0;

            if (nextRadius > 0)
                safeZoneTransform.Rotate(Vector3.up * Time.deltaTime * 225f / nextRadius);
        }

        if (remainingTimeToStart > 0)
        {
            ShowTime();

            // For example, 125.7 s shows as 2 minutes 5 seconds. The minimap is updated only when
            // the displayed value changes.
            int minutes = Mathf.FloorToInt(remainingTimeToStart) / 60;
            int seconds = Mathf.FloorToInt(remainingTimeToStart % 60);
            if (lastSeconds != seconds || lastMinutes != minutes)
            {
                MiniMap.Instance().UpdateTime(minutes, seconds);
                lastMinutes = minutes;
                lastSeconds = seconds;
            }
        }
        else
        {
            HideTime();
        }

        // This block runs only on frames where the parameter changed, so while waiting the wall's
        // transform and shader values stay as they are.
        if (interpolationParam != lastInterpolationParam)
        {
            // The parameter leaving 0 marks the first frame of a shrink.
            if (lastInterpolationParam == 0)
            {
                // Only broadcast message about the zone if this controller is mine.
                // Otherwise, each client will broadcast a unique message,
                // and they will all be different! Don't want that.
                if (photonView.isMine && lastRadius > 0)
                {
                    // The message key depends on whether the zone shrinks to a positive radius. It
                    // shows for min(timeToShrink - 2, 5) seconds, for example 3 s for a 5 s
                    // shrink.
                    UIManager.Instance().photonView.RPC("PostMessage", PhotonTargets.All, nextRadius > 0 ? "gr_75" : "gr_187", string.Empty, Mathf.Min(timeToShrink - 2.0f, 5.0f));

                    // Play global shrink sound after abovementioned UI message
                    photonView.RPC("PlayShrinkSound", PhotonTargets.All);

                    // Sync values with others
                    photonView.RPC("SyncValues", PhotonTargets.OthersBuffered,
                        interpolationParam, lastPosition, nextPosition, lastRadius, nextRadius, stage, remainingTimeToStart, timeToShrink, remainingTimeToShrink);
                }

                // Safe-zone visuals are set up once per stage. In the tutorial, stage 0 is
                // refreshed each time a shrink starts.
                if (stage != lastStage || (stage == 0 && MatchManager.isInTutorial))
                {
                    stage_static = stage;
                    int stageIndex = stage;

                    // The tutorial uses stage objects from index 2 onward, the same offset
                    // SafeZoneTextureScale applies.
                    if (MatchManager.isInTutorial)
                        stageIndex += 2;

                    // If we do cheats that increase our stage past the last stage, and then we turn off our cheats, the game crashes. Keep this code!
                    if (stageIndex < 0)
                        stageIndex = 0;
                    else if (stageIndex >= stages.Length)
                        stageIndex = stages.Length - 1;

                    // Exactly one stage object is left active.
                    for (int i = 0; i < stages.Length; i++)
                    {
                        if (i == stageIndex)
                        {
                            stages[i].SetActive(true);
                        }
                        else
                        {
                            stages[i].SetActive(false);
                        }
                    }
                    int safeLineIndex = stage;

                    if (MatchManager.isInTutorial)
                        safeLineIndex += 2;

                    // If we do cheats that increase our stage past the last stage, and then we turn off our cheats, the game crashes. Keep this code!
                    if (safeLineIndex < 0)
                        safeLineIndex = 0;
                    else if (safeLineIndex >= safeLines.Length)
                        safeLineIndex = safeLines.Length - 1;

                    playZoneActive = true;
                    safeZoneActive = false;

                    SafeAreaLine safeLine = null;
                    // safeZoneActive is set and the minimap safe zone is shown only if safeLines
                    // has at least one entry.
                    for (int i = 0; i < safeLines.Length; i++)
                    {
                        if (i == safeLineIndex)
                        {
                            safeLine = safeLines[i];
                            safeLines[i].gameObject.SetActive(true);
                            safeZoneActive = true;
                            MiniMap.Instance().ShowSafeZone();
                        }
                        else
                        {
                            safeLines[i].gameObject.SetActive(false);
                        }
                    }

                    // The safe-zone marker moves to the target circle's centre and keeps its own
                    // height.
                    safeZoneTransform.position = new Vector3(nextPosition.x, safeZoneTransform.position.y, nextPosition.z);

                    if (safeLine != null)
                        safeLine.SetRadius(nextRadius);
                    safeZoneCenter = safeZoneTransform.position;
                    safeZoneRadius = nextRadius;

                    MiniMap.Instance().UpdateSafeZone(safeZoneCenter, safeZoneRadius);
                }
            }

            // On every client, reaching 1 hides the safe zone before the next stage is chosen.
            if (interpolationParam == 1)
            {
                for (int i = 0; i < safeLines.Length; i++)
                {
                    safeLines[i].gameObject.SetActive(false);
                }
                MiniMap.Instance().HideSafeZone();
                safeZoneActive = false;
            }

            // Only the owner advances the stage. Other clients stay at 1 until SyncValues resets
            // their parameter to 0.
            if (interpolationParam == 1 && photonView.isMine)
            {
                lastStage    = stage;
                stage       += 1;
                lastRadius   = nextRadius;
                nextRadius   = Radius(stage);

                float differenceRadius = lastRadius - nextRadius;

                lastPosition = nextPosition;

                nextPosition = lastPosition + (Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0f, 360f), 0)) * Vector3.forward) * UnityEngine.Random.Range(differenceRadius / 4, differenceRadius);

                // Tries up to six candidate centres against the nav mesh within 5 units. If the
                // sixth also fails, the centre stays put and the zone shrinks in place.
                for (int i = 0; i <= 5; i++)
                {
                    NavMeshHit hit;
                    if (NavMeshHandler.SamplePosition(nextPosition, out hit, 5, E_NAV_GROUP.SMALL))
                    {
                        // Keeps the previous centre's height instead of the nav mesh height.
                        nextPosition = new Vector3(hit.position.x, lastPosition.y, hit.position.z);
                        break;
                    }
                    else
                    {
                        if (i == 5)
                            nextPosition = lastPosition;
                        else
                            nextPosition = lastPosition + (Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0f, 360f), 0)) * Vector3.forward) * UnityEngine.Random.Range(differenceRadius / 4, differenceRadius);
                    }
                }

                // With the parameter back at 0 and lastPosition and lastRadius already advanced,
                // the lerp below leaves the wall on the circle just reached while the next
                // countdown runs.
                interpolationParam = 0;

                remainingTimeToStart   = TimeToStart(stage);
                timeToShrink           = TimeToShrink(stage);
                remainingTimeToShrink  = timeToShrink;
                closeToLocking         = false;

                photonView.RPC("SyncValues", PhotonTargets.OthersBuffered,
                    interpolationParam, lastPosition, nextPosition, lastRadius, nextRadius, stage, remainingTimeToStart, timeToShrink, remainingTimeToShrink);

            }

            transform.position = Vector3.Lerp(lastPosition, nextPosition, interpolationParam);
            xzScale = Mathf.Lerp(lastRadius, nextRadius, interpolationParam);

            // The transform scale is the diameter on X and Z. Height is left untouched.
            transform.localScale = new Vector3(xzScale * 2f, transform.localScale.y, xzScale * 2f);

            playZoneCenter = transform.position;
            playZoneRadius = xzScale;

            MiniMap.Instance().UpdatePlayWall(playZoneCenter, playZoneRadius);

            SetMaterialProperties(new Vector4(transform.position.x, 0, transform.position.z, 1f), xzScale * xzScale);

            if (xzScale > 0)
                wallMaterial.SetTextureScale("_MainTex", new Vector2(5 * xzScale / 44f, 0.9f));
        }

        lastInterpolationParam = interpolationParam;
    }

    [PunRPC]
    protected void SyncValues(float interpolationParam, Vector3 lastPosition, Vector3 nextPosition, float lastRadius, float nextRadius, int stage, float remainingTimeToStart, float timeToShrink, float remainingTimeToShrink)
    {
        this.interpolationParam = interpolationParam;
        this.lastPosition = lastPosition;
        this.nextPosition = nextPosition;
        this.lastRadius = lastRadius;
        this.nextRadius = nextRadius;
        this.stage = stage;
        this.remainingTimeToStart = remainingTimeToStart;
        this.timeToShrink = timeToShrink;
        this.remainingTimeToShrink = remainingTimeToShrink;

        // Clears the safe zone when the received state is waiting or has no shrink time. Otherwise
        // remote clients rely on Update's own transitions.
        if (remainingTimeToStart > 0 || timeToShrink == 0)
        {
            for (int i = 0; i < safeLines.Length; i++)
            {
                safeLines[i].gameObject.SetActive(false);
            }
            MiniMap.Instance().HideSafeZone();
            safeZoneActive = false;
            closeToLocking = false;
        }
    }

    float TimeToStart(int forStage)
    {
        float[] times = ServerSideSettings.CurrentSettings().zoneStartTimes;

        if (times == null || times.Length == 0)
        {
            times = new float[]{
                90f,
                60f,
                45f,
                30f,
                25f,
                10f
            };
        }

        // The tutorial table replaces even server-provided times. A stage past the end of the
        // table uses the last entry.
        if (MatchManager.isInTutorial)
        {
            times = new float[]
            {
                    1f,
                    20f,
                    10f
            };
        }

        if (forStage >= 0 && forStage < times.Length)
        {
            return times[forStage];
        }

        return times[times.Length - 1];

    }

    float TimeToShrink(int forStage)
    {
        float[] times = ServerSideSettings.CurrentSettings().zoneShrinkTimes;
        if (times == null || times.Length == 0)
        {
            times = new float[]
            {
                15f,
                12f,
                12f,
                10f,
                10f
            };
        }

        // Same pattern as TimeToStart: server values, then the fallback table, then the tutorial
        // table, with out-of-range stages using the last entry.
        if (MatchManager.isInTutorial)
        {
            times = new float[]
            {
                    22f,
                    18f,
                    12f
            };

        }
        if (forStage >= 0 && forStage < times.Length)
        {
            return times[forStage];
        }

        return times[times.Length - 1];
    }

    float Radius(int forStage)
    {
        float[] radii = ServerSideSettings.CurrentSettings().zoneRadii;
        if (radii == null || radii.Length == 0)
        {
            radii = new float[]
            {
                150.0f,
                100f,
                75f,
                40f,
                15f,
                7f,
                3f,
                0f
            };
        }

        if (MatchManager.isInTutorial)
        {
            radii = new float[]
            {
                    50f,
                    32f,
                    12f,
                    6f,
                    3f,
                    0f
            };
        }
        // For example, with the fallback table, stage 10 returns the last entry, 0, so the zone
        // closes fully.
        if (forStage >= 0 && forStage < radii.Length)
        {
            return radii[forStage] * radiusMultiplier;
        }

        return radii[radii.Length - 1] * radiusMultiplier;
    }

    float SafeZoneTextureScale(int forStage)
    {
        // For example, stage 0 gives 12, while tutorial stage 0 gives 6 after the +2 offset.
        // Stages past 6 give 0.25.
        if (MatchManager.isInTutorial)
            forStage += 2;

        switch (forStage)
        {
            case 0:
                return 12;
            case 1:
                return 8;
            case 2:
                return 6;
            case 3:
                return 3;
            case 4:
                return 1;
            case 5:
                return 0.5f;
            case 6:
                return 0.25f;
            default:
                return 0.25f;
        }
    }

    private void OnDestroy()
    {
        // Resets the shader centre to the origin and the squared radius to 0. The radius write
        // still obeys the minRadiusTime throttle.
        SetMaterialProperties(Vector3.zero, 0f);
    }

    void SetMaterialProperties(Vector4 center, float sqrRadius)
    {
        // The centre is written whenever it changes. The radius is also throttled to at most one
        // write per minRadiusTime seconds. A throttled value leaves lastSetSqrRadius unchanged, so
        // a later call with the same value still writes it.
        if (center != lastSetCenter)
        {
            Shader.SetGlobalVector("_GlobalCenter", center);
            lastSetCenter = center;
        }

        if (sqrRadius != lastSetSqrRadius && Time.time >= nextRadiusTime)
        {
            Shader.SetGlobalFloat("_GlobalSqrRadius", sqrRadius);
            lastSetSqrRadius = sqrRadius;

            nextRadiusTime = Time.time + minRadiusTime;
        }
    }

    public static bool ArCullTest(Vector3 point)
    {
        return (true);
    }

    void LateUpdate()
    {
    }


    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Draws the current play zone as a wire sphere of its radius in the editor view.
        Gizmos.DrawWireSphere(playZoneCenter, playZoneRadius);
    }
}
