/*
 * Shows the selected emblem on this object's Image, re-reading GameController.selectedEmblemId on
 * start and again each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class EmblemIcon : MonoBehaviour
{
    private Image img;
    private Sprite defaultSprite;

    // Use this for initialization
    void Awake()
    {
        img = GetComponent<Image>();
        defaultSprite = img.sprite;
    }

    void Start()
    {
        SetEmblem(GameController.selectedEmblemId);
    }

    void OnEnable()
    {
        SetEmblem(GameController.selectedEmblemId);
    }

    /// <summary>
    /// When the factory returns no sprite for the id, the image keeps the sprite it already shows.
    /// </summary>
    public void SetEmblem(int embId)
    {
        var s = PrefabFactory.Instance.GetEmblemSprite(embId);
        if (s != null)
        {
            img.sprite = s;
        }
    }
}
