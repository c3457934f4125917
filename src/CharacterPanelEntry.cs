/*
 * Builds one preview in the character list: a head rigged onto its body under bodyModelParent,
 * marked locked or unlocked, and highlighted when its id matches the selected head. Pressing an
 * unlocked entry saves its id as the selected head, refreshes the stand, closes the panel and
 * checks the menu tutorial. A locked or id-less entry only plays an error sound and shows a hint.
 * Select and Deselect toggle the highlight and swap the head between its shooting and normal look.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public partial class CharacterPanelEntry : MonoBehaviour
{
    private bool locked;
    public string id;
    public int index;
    public UnityEngine.Transform bodyModelParent;
    public CharacterPanel characterPanel;
    public GameObject lockObject;
    public GameObject selectedImage;

    public void Populate(string headId, int index)
    {
        this.index = index;
        Head headPrefab = Head.Create(headId);
        // When the head or body cannot be created, the whole entry is destroyed, so the list
        // simply lacks that head. The body failure also removes the head already made.
        if (headPrefab == null)
        {
            Destroy(this.gameObject);
            return;
        }
        Body bodyPrefab = headPrefab.CreateBody();
        if( bodyPrefab == null)
        {
            Destroy(headPrefab.gameObject);
            Destroy(this.gameObject);
            return;
		}
        bodyPrefab.RigHead(headPrefab);
        bodyPrefab.transform.SetParent(bodyModelParent);
        bodyPrefab.transform.localPosition = Vector3.zero;
        bodyPrefab.transform.localRotation = Quaternion.Euler(0f, -15f, 0f);
        bodyPrefab.transform.localScale = Vector3.one;

        // Searches the whole entry, not only the body, so every mesh in it renders without
        // shadows.
        MeshRenderer[] rs = this.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer r in rs)
        {
            r.receiveShadows = false;
            r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        Util.SetLayerRecursively(bodyPrefab.gameObject, LayerMask.NameToLayer("UI"));

        // Animators are switched off, leaving the model in a fixed pose.
        Animator[] animators = bodyPrefab.GetComponentsInChildren<Animator>();
        foreach (Animator anim in animators)
        {
            anim.enabled = false;
        }
        if (headPrefab.IsUnlocked() == true)
        {
            lockObject.SetActive(false);
            locked = false;
        }
        else
        {
            lockObject.SetActive(true);
            locked = true;
        }
        // OnButtonPressed rejects an entry whose id is null or empty.
        id = headId;

        if (string.Equals(Head.SelectedHeadId(), headId))
        {
            Select();
            // The coroutine below applies the shooting head again one frame later.
            StartCoroutine(switchHead(true));
        }
        else Deselect();
        
    }

    public void OnButtonPressed()
    {
        if (!locked && !string.IsNullOrEmpty(id))
        {
            // Stores the choice under the "selectedHead" key.
            PlayerPrefs.SetString("selectedHead", id);
            SoldierStand.Instance().Repopulate();
            SoundManager.PlaySound2D(GameSound.Menu_Switch, 1f);
            // Disabling the panel runs its OnDisable, which clears the list if population had
            // finished.
            characterPanel.gameObject.SetActive(false);
            CurrencyUI.Instance().transform.GetChild(0).gameObject.SetActive(true);
            MenuCharacter.Instance().CheckDoTutorial();

            foreach(CharacterPanelEntry entry in characterPanel.GetComponentsInChildren<CharacterPanelEntry>())
            {
                entry.Deselect();
			}
            Select();
        }
        else
        {
            SoundManager.PlaySound2D(GameSound.Menu_Error, 1f);
			InfoAnimController.Instance().ShowInfo("Open Costume Boxes to unlock");
        }
    }

    public void Select()
    {
        selectedImage.SetActive(true);
        SwitchHead(true);
        // Requires characterPanel to be assigned; it scrolls the list to this entry's index.
        characterPanel.ScrollToIndex(index);
    }

    public void Deselect()
    {
        selectedImage.SetActive(false);
        SwitchHead(false);
    }

    private void SwitchHead(bool shooting)
    {
        Head head = GetComponentInChildren<Head>();
        if (head != null)
        {
            if (shooting)
            {
                head.ShowShootingHead();
            }
            else
            {
                head.ShowNormalHead();
            }
        }
    }

    IEnumerator switchHead(bool shooting)
    {
        yield return null;

        Head head = GetComponentInChildren<Head>();
        if (head != null)
        {
            if (shooting)
            {
                head.ShowShootingHead();
            }
            else
            {
                head.ShowNormalHead();
            }
        }
    }
}
