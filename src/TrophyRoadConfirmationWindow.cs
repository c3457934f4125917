/*
 * Shows a popup for a claimed trophy-road prize and lets the player equip it. Show and
 * PressedEquip both test the prize for an Emote, an Emblem and a Head component in that order, and
 * act on the first one found. Show stores the milestone so that PressedEquip can use it later.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class TrophyRoadConfirmationWindow : MonoBehaviour
{
    public Milestone milestone;
    public GameObject frameEmote;
    public GameObject frameEmblem;
    public GameObject frameCharacter;
    public Image[] icons;
    public Text[] texts;

    public void Show(Milestone milestone)
    {
        // With no prize object nothing changes, not even the stored milestone.
        if (milestone.prizeObj == null)
            return;

        this.milestone = milestone;

        // All frames are hidden first so that a frame from an earlier prize can't stay visible. If
        // the prize has none of the three components, the window is not activated.
        frameEmote.SetActive(false);
        frameEmblem.SetActive(false);
        frameCharacter.SetActive(false);

        var sprite = milestone.GetPrizeSprite();
        // A null sprite leaves the icons showing their previous sprite.
        if (sprite != null)
            foreach (var icon in icons)
                icon.sprite = sprite;

        var emote = milestone.prizeObj.GetComponent<Emote>();
        if (emote != null)
        {
            frameEmote.SetActive(true);
            gameObject.SetActive(true);

            foreach (var text in texts)
                text.text = Localizer.String("gr_686");

            return;
        }

        var emblem = milestone.prizeObj.GetComponent<Emblem>();
        if (emblem != null)
        {
            frameEmblem.SetActive(true);
            gameObject.SetActive(true);

            foreach (var text in texts)
                text.text = Localizer.String("gr_687");

            return;
        }

        var head = milestone.prizeObj.GetComponent<Head>();
        if (head != null)
        {
            frameCharacter.SetActive(true);
            gameObject.SetActive(true);

            foreach (var text in texts)
                text.text = Localizer.String("gr_688", false, new string[] { head.charName });

            return;
        }
    }

    public void PressedOk()
    {
        SoundManager.PlayMenuSoundStatic(true);
        gameObject.SetActive(false);
    }

    public void PressedEquip()
    {
        SoundManager.PlayMenuSoundStatic(true);

        // A window with no milestone or prize just closes.
        if (milestone == null || milestone.prizeObj == null)
        {
            gameObject.SetActive(false);
            return;
        }
        
        var emote = milestone.prizeObj.GetComponent<Emote>();
        if (emote != null)
        {
            GameController.SelectEmoteType(emote.id);
            gameObject.SetActive(false);
            return;
        }

        var emblem = milestone.prizeObj.GetComponent<Emblem>();
        if (emblem != null)
        {
            GameController.SelectEmblem(emblem.id);
            gameObject.SetActive(false);
            return;
        }

        var head = milestone.prizeObj.GetComponent<Head>();
        if (head != null)
        {
            MenuStart.ResetTitle();

            head.Select();
            gameObject.SetActive(false);
            // The coroutine is started on the wheel because this object was deactivated on the
            // line above, and Unity won't start a coroutine on an inactive object.
            CharacterWheel.Instance.StartCoroutine(CharacterWheel.Instance.SnapToSelectedCharacter());

            return;
        }

        // A prize of any other kind only closes the window.
        gameObject.SetActive(false);
        return;
    }
}
