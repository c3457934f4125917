/*
 * Each frame, blends every Text and Image on this object between two colors along a sine wave
 * paced by speed. ChangeColors supplies the two colors.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class SinColor : MonoBehaviour
{
	/// <summary>
	/// Until ChangeColors runs, both colors keep their default value with all four channels zero.
	/// </summary>
	private UnityEngine.Color colorA;
	private UnityEngine.Color colorB;
	public float speed;

	private void Update()
	{
		Text[] texts = base.GetComponents<Text>();
		for (int i = 0; i < texts.Length; i++)
		{
			// Sin spans -1 to 1, so (sin+1)*0.5 spans 0 to 1; at speed 1 one full cycle takes
			// about 6.28 seconds.
			texts[i].color = Color.Lerp(this.colorA, this.colorB, (Mathf.Sin(this.speed * Time.time) + 1f) * 0.5f);
		}
		Image[] images = base.GetComponents<Image>();
		for (int j = 0; j < images.Length; j++)
		{
			images[j].color = Color.Lerp(this.colorA, this.colorB, (Mathf.Sin(this.speed * Time.time) + 1f) * 0.5f);
		}
	}

	public void ChangeColors(Color a, Color b)
	{
		this.colorA = a;
		this.colorB = b;
	}
}
