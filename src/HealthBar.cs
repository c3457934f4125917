using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bar above a player: the player's health, emblem, and for teammates their number and colour.
/// </summary>
public partial class HealthBar : MonoBehaviour
{
	// What Show and Hide turn on and off; this object itself when not set.
	public GameObject visual;
	public Slider healthSlider;
	public Image emblemImage;
	public GameObject teamMarker;
	public Text teamNumberText;
	public Image teamColorImage;

	private NetworkedPlayer player;

	void Awake()
	{
		player = GetComponentInParent<NetworkedPlayer>();
	}

	void Update()
	{
		if (player != null && healthSlider != null && player.maxHealth > 0f)
		{
			float value = Mathf.Clamp01(player.health / player.maxHealth);
			if (healthSlider.value != value)
			{
				healthSlider.value = value;
			}
		}
	}

	/// <summary>
	/// Shows the teammate's number (counted from 1) in the teammate's colour.
	/// </summary>
	public void MarkAsTeamMember(int number, Color color)
	{
		if (teamMarker != null)
		{
			teamMarker.SetActive(true);
		}
		if (teamNumberText != null)
		{
			teamNumberText.text = number.ToString();
			teamNumberText.color = color;
		}
		if (teamColorImage != null)
		{
			teamColorImage.color = color;
		}
	}

	public void SetEmblem(int emblemId)
	{
		if (emblemImage == null)
		{
			return;
		}
		Sprite emblem = PrefabFactory.Instance.GetEmblemSprite(emblemId);
		emblemImage.sprite = emblem;
		emblemImage.enabled = emblem != null;
	}

	public void Show()
	{
		(visual != null ? visual : gameObject).SetActive(true);
	}

	public void Hide()
	{
		(visual != null ? visual : gameObject).SetActive(false);
	}
}
