/*
 * Colors a spawn marker for a player and shows the player's name. Each image keeps its own alpha,
 * and the dark image gets 60 percent of each color channel.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class SpawnMarker : MonoBehaviour
{
	public Image mainImage;
	public Image darkImage;
	public Image triangleImage;
	public Text nameText;

	public void Colorize(Color color, string playerName)
	{
		this.mainImage.color = new Color(color.r, color.g, color.b, this.mainImage.color.a);
		// For example, color 1, 0.5, 0 gives the dark image 0.6, 0.3, 0.
		this.darkImage.color = new Color(color.r * 0.6f, color.g * 0.6f, color.b * 0.6f, this.darkImage.color.a);
		this.triangleImage.color = this.mainImage.color;
		this.nameText.text = playerName;
	}
}
