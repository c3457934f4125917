/*
 * Adjusts graphics quality during a match from the measured frame rate. Awake applies the saved
 * preset, clamped to the array. After a one-second settle-in, Update samples the smoothed frame
 * rate once a second. It steps one preset down after three checks in a row below the lower limit,
 * or one up after three above the upper limit. Outside a match or in AR mode the counters reset.
 * ApplyPreset sets canopy detail, shadows and the shader LOD cap, and stores the preset's index.
 */
using UnityEngine;
using UnityEngine.Rendering;

public partial class QualityControl : MonoBehaviour
{
    private int badPerfCount;
    private int goodPerfCount;
    private float nextPerfCheckTime;
    private QualityControl.QualityPreset currentQuality;
    private float spinUpTime;
    private float avgFps;
    public QualityControl.QualityPreset[] qualityPresets = {
        new QualityPreset { name = "Low", noShadows = true, lowQualityShaders = true, lowQualityCanopies = true },
        new QualityPreset { name = "Medium", noShadows = true },
        new QualityPreset { name = "High" },
    };
    public float fpsLowerLimit = 25f;
    public float fpsUpperLimit = 50f;

    [System.Serializable]
    public partial class QualityPreset
    {
    public bool lowQualityCanopies;
    public string name;
    public bool noShadows;
    public bool lowQualityShaders;

        
    }

    private void Awake()
    {
        // With no saved value the highest preset is used. Out-of-range values are clamped, so 5
        // with three presets becomes 2.
        int quality = PlayerPrefs.GetInt("qualitySetting", qualityPresets.Length - 1);

        if(quality <= 0)
        {
            quality = 0;
        }
        else if(quality >= qualityPresets.Length)
        {
            quality = qualityPresets.Length - 1;
        }

        ApplyPreset(qualityPresets[quality]);
    }

    private void Update()
    {
        // Resetting here makes each new match start with a one-second settle-in and fresh
        // counters.
        if(!MatchManager.InGame() || ArMatchManager.inArMode)
        {
            badPerfCount = goodPerfCount = 0;
            spinUpTime = 1.0f;
            return;
        }

        if(spinUpTime > 0.0f)
        {
            spinUpTime -= Time.deltaTime;
            return;
        }

        if(Time.time < nextPerfCheckTime)
        {
            return;
        }

        if(Time.smoothDeltaTime > 0.0f)
        {
            // A smoothDeltaTime of 0.05 gives 20 fps, below the default limit of 25, so it counts
            // as bad. 0.015 gives about 67 fps, above 50, so it counts as good.
            avgFps = 1.0f / Time.smoothDeltaTime;
        }
        else
        {
            return;
        }

        if(avgFps < fpsLowerLimit)
        {
            badPerfCount++;
            goodPerfCount = 0;
        }
        else if(avgFps > fpsUpperLimit)
        {
            goodPerfCount++;
            badPerfCount = 0;
        }
        else
        {
            // A reading between the limits breaks both streaks, so the three readings must be
            // consecutive.
            badPerfCount = goodPerfCount = 0;
        }

        if(badPerfCount >= 3)
        {
            LowerQuality();
            badPerfCount = goodPerfCount = 0;
        }
        else if(goodPerfCount >= 3)
        {
            RaiseQuality();
            badPerfCount = goodPerfCount = 0;
        }

        nextPerfCheckTime = Time.time + 1.0f;
    }

    private void LowerQuality()
    {
        for(int i = 0; i < qualityPresets.Length; i++)
        {
            // Matching runs in ascending order, so after one step down the new preset sits at i−1
            // and never matches again, and only one step is taken. At the lowest preset nothing
            // changes.
            if(currentQuality == qualityPresets[i] && i > 0)
            {
                ApplyPreset(qualityPresets[i - 1]);
            }
        }

        nextPerfCheckTime = Time.time + 5.0f;
    }

    private void RaiseQuality()
    {
        for(int i = 0; i < qualityPresets.Length; i++)
        {
            // At the highest preset nothing changes.
            if(currentQuality == qualityPresets[i] && i < qualityPresets.Length - 1)
            {
                ApplyPreset(qualityPresets[i + 1]);
                break;
            }
        }

        nextPerfCheckTime = Time.time + 5.0f;
    }

    private void ApplyPreset(QualityPreset preset)
    {
        Util.LogFormat("APPLYING QUALITY PRESET '{0}'", preset.name);
        PerformanceCutoffObject.useLowQualityObjects = preset.lowQualityCanopies;
        // Shadows are either off or hard only; soft shadows are never used.
        QualitySettings.shadows = (preset.noShadows ? ShadowQuality.Disable : ShadowQuality.HardOnly);
        Shader.globalMaximumLOD = (preset.lowQualityShaders ? 125 : 200);
        currentQuality = preset;

        for(int i = 0; i < qualityPresets.Length; i++)
        {
            if(currentQuality == qualityPresets[i] && i < qualityPresets.Length - 1)
            {
                PlayerPrefs.SetInt("qualitySetting", i);
            }
        }
    }
}
