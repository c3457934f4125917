using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The character wheel of the character menu: one entry per head of the prefab factory, standing
/// round a ring that turns to bring the focused character to the front. Focusing an entry shows
/// its unlock buttons (CharacterSelectButtons) and, if it is unlocked, selects it. The Process
/// methods unlock characters for purchases, shares, follows and the VIP subscription.
/// </summary>
public class CharacterWheel : MonoBehaviour
{
    [Serializable]
    public class CharacterEntry
    {
        public Head head;
        public int index;

        private CharacterWheel wheel;

        public CharacterEntry(CharacterWheel wheel, Head head, int index)
        {
            this.wheel = wheel;
            this.head = head;
            this.index = index;
        }

        /// <summary>
        /// Makes this the wheel's focused character; animate turns the ring there over
        /// snapDuration, otherwise it is placed at once.
        /// </summary>
        public void Focus(bool animate)
        {
            wheel.FocusEntry(this, animate);
        }

        public bool IsUnlocked()
        {
            return head.IsUnlocked();
        }

        public bool TryUnlockByCount(Head.UnlockType unlockType, int count)
        {
            return head.TryUnlockByCount(unlockType, count);
        }

        public Head.UnlockDefinition[] GetUnlockDefinitions()
        {
            if (head.unlockDefinitions == null)
            {
                return new Head.UnlockDefinition[0];
            }

            return head.unlockDefinitions;
        }
    }

    public Transform wheelTransform;
    public CharacterSelectButtons characterSelectButtons;
    public float snapDuration = 0.3f;

    private List<CharacterEntry> entries;
    private CharacterEntry focusedEntry;

    public static CharacterWheel Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Turns the wheel to the selected character and focuses it.
    /// </summary>
    public IEnumerator SnapToSelectedCharacter()
    {
        CharacterEntry target = FindEntry(Head.SelectedHeadId());
        if (target == null)
        {
            yield break;
        }

        if (wheelTransform != null)
        {
            float from = wheelTransform.localEulerAngles.y;
            float to = AngleOf(target);
            for (float t = 0f; t < snapDuration; t += Time.deltaTime)
            {
                SetAngle(Mathf.LerpAngle(from, to, t / snapDuration));
                yield return null;
            }
        }

        target.Focus(false);
    }

    /// <summary>
    /// Turns the wheel to the next (1) or previous (-1) entry round the ring and focuses it, as a
    /// swipe does.
    /// </summary>
    public void Turn(int direction)
    {
        List<CharacterEntry> all = Entries();
        CharacterEntry from = focusedEntry ?? FindEntry(Head.SelectedHeadId());
        if (from == null)
        {
            return;
        }

        all[(from.index + direction % all.Count + all.Count) % all.Count].Focus(true);
    }

    /// <summary>
    /// Unlocks every character sold alone or in a pack under this product id.
    /// </summary>
    public void ProcessIAP(string productId)
    {
        foreach (CharacterEntry e in Entries())
        {
            e.head.TryUnlockByIdentifier(Head.UnlockType.IAP_SINGLE, productId);
            e.head.TryUnlockByIdentifier(Head.UnlockType.IAP_PACK, productId);
        }

        RefreshFocused();
    }

    /// <summary>
    /// Unlocks the characters whose share count is reached; true when one was newly unlocked.
    /// </summary>
    public bool ProcessShares(int numShares)
    {
        bool unlockedOne = false;
        foreach (CharacterEntry e in Entries())
        {
            if (!e.IsUnlocked() && e.TryUnlockByCount(Head.UnlockType.SHARES, numShares))
            {
                unlockedOne = true;
            }
        }

        RefreshFocused();
        return unlockedOne;
    }

    public void ProcessInstaUnlock()
    {
        foreach (CharacterEntry e in Entries())
        {
            e.TryUnlockByCount(Head.UnlockType.FOLLOW_INSTA, 1);
        }

        RefreshFocused();
    }

    public void ProcessYoutubeUnlock()
    {
        foreach (CharacterEntry e in Entries())
        {
            e.TryUnlockByCount(Head.UnlockType.SUBSCRIBE_YOUTUBE, 1);
        }

        RefreshFocused();
    }

    /// <summary>
    /// VIP characters follow the diamond membership: unlocked while it runs, locked again when it
    /// ends.
    /// </summary>
    public void ProcessSubscribeLockUnlock()
    {
        bool isMember = PlayerPrefs.GetInt("diamondMember", 0) == 1;
        foreach (CharacterEntry e in Entries())
        {
            e.head.TryUnlockBySubscription(Head.UnlockType.VIP, isMember);
        }

        RefreshFocused();
    }

    private List<CharacterEntry> Entries()
    {
        if (entries == null)
        {
            if (PrefabFactory.Instance == null || PrefabFactory.Instance.headEntries == null)
            {
                return new List<CharacterEntry>();
            }

            entries = new List<CharacterEntry>();
            foreach (PrefabFactory.PrefabEntry pe in PrefabFactory.Instance.headEntries)
            {
                Head head = (pe != null && pe.gameObject != null) ? pe.gameObject.GetComponent<Head>() : null;
                if (head != null)
                {
                    entries.Add(new CharacterEntry(this, head, entries.Count));
                }
            }
        }

        return entries;
    }

    private CharacterEntry FindEntry(string headId)
    {
        List<CharacterEntry> all = Entries();
        foreach (CharacterEntry e in all)
        {
            if (string.Equals(e.head.Id(), headId))
            {
                return e;
            }
        }

        return all.Count > 0 ? all[0] : null;
    }

    private float AngleOf(CharacterEntry entry)
    {
        int count = Mathf.Max(1, Entries().Count);
        return -entry.index * 360f / count;
    }

    private void SetAngle(float angle)
    {
        Vector3 euler = wheelTransform.localEulerAngles;
        wheelTransform.localEulerAngles = new Vector3(euler.x, angle, euler.z);
    }

    private void FocusEntry(CharacterEntry entry, bool animate)
    {
        focusedEntry = entry;

        if (wheelTransform != null)
        {
            if (animate)
            {
                StopAllCoroutines();
                StartCoroutine(TurnTo(AngleOf(entry)));
            }
            else
            {
                SetAngle(AngleOf(entry));
            }
        }

        // An unlocked character in front is the one played; a locked one leaves the selection.
        if (entry.IsUnlocked() && !string.Equals(Head.SelectedHeadId(), entry.head.Id()))
        {
            PlayerPrefs.SetString("selectedHead", entry.head.Id());
            if (SoldierStand.Instance() != null && SoldierStand.Instance().isActiveAndEnabled)
            {
                SoldierStand.Instance().Repopulate();
            }
        }

        if (characterSelectButtons != null)
        {
            characterSelectButtons.UpdateButtonUI(entry);
        }
    }

    private IEnumerator TurnTo(float angle)
    {
        float from = wheelTransform.localEulerAngles.y;
        for (float t = 0f; t < snapDuration; t += Time.deltaTime)
        {
            SetAngle(Mathf.LerpAngle(from, angle, t / snapDuration));
            yield return null;
        }

        SetAngle(angle);
    }

    private void RefreshFocused()
    {
        if (focusedEntry != null && characterSelectButtons != null)
        {
            characterSelectButtons.UpdateButtonUI(focusedEntry);
        }
    }
}
