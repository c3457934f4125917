/*
 * Rotates localized gameplay tips while enabled: Awake loads them, OnEnable starts a fresh
 * shuffled cycle as a Job, OnDisable kills it, and Cycle skips ahead. Each tip shows with a random
 * label prefix, fades out, and after a one second gap the next one appears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class TipsManager : MonoBehaviour
{
    private Job cycleJob;
    private bool cycle;
    private string[] tips;
    public Text tipsText;
    public Animator animator;

    void Awake()
    {
        tips = new string[]
        {
            Localizer.String("gr_113"), Localizer.String("gr_114"), Localizer.String("gr_115"), Localizer.String("gr_116"),
            Localizer.String("gr_117"), Localizer.String("gr_118"), Localizer.String("gr_119"), Localizer.String("gr_120"),
            Localizer.String("gr_121"), Localizer.String("gr_122"), Localizer.String("gr_123"), Localizer.String("gr_124"),
            Localizer.String("gr_125"), Localizer.String("gr_126"), Localizer.String("gr_127"), Localizer.String("gr_128"),
            Localizer.String("gr_129"), Localizer.String("gr_130")
        };
    }

    void OnEnable()
    {
        if (cycleJob != null)
        {
            cycleJob.Kill();
        }

        // A copy is passed so the shuffle leaves the tips array untouched between enables.
        cycleJob = new Job(CycleTips(new List<string>(tips)));
    }

    void OnDisable()
    {
        if (cycleJob != null)
        {
            cycleJob.Kill();
        }
        cycleJob = null;
    }

    IEnumerator CycleTips(List<string> tips)
    {
        // shuffle the tips
        if (tips == null || tips.Count == 0)
        {
            yield break;
        }
        for (int i = 0; i < tips.Count; ++i)
        {
            string temp = tips[i];
            // Random.Range with ints excludes the upper bound, so each slot swaps with itself or a
            // later one, a Fisher-Yates shuffle.
            int index = UnityEngine.Random.Range(i, tips.Count);
            tips[i] = tips[index];
            tips[index] = temp;
        }


        // cycle
        for (int i = 0; i < tips.Count * 10; ++i)
        {
            // Ten passes through the list: 18 tips give 180 showings, each up to nine seconds plus
            // a one second gap.
            ShowTip(tips[i % tips.Count]);
            float waitTime = Time.time + 9;
            for (;Time.time < waitTime && !cycle;) 
                yield return null;
            // Cleared so one Cycle call skips one tip.
            cycle = false;
            HideTip();
            yield return new WaitForSeconds(1);
        }
    }

    void ShowTip(string tip)
    {
        // Range(0, 2) yields 0 or 1, picking either label with even odds.
        tipsText.text = string.Format("{0}: {1}", (UnityEngine.Random.Range(0, 2)) != 0 ? Localizer.String("gr_193", true) : Localizer.String("gr_112", true), tip);
        animator.SetTrigger("Reset");
    }

    void HideTip()
    {
        animator.SetTrigger("Fade");
    }

    public void Cycle()
    {
        cycle = true;
    }
}
