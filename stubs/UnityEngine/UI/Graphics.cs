// Stands in for the UI graphics of UnityEngine.UI (Graphic, MaskableGraphic, Text, Image, Outline) and for the canvas
// components of UnityEngine (Canvas, CanvasGroup, ICanvasRaycastFilter). They hold the values the code sets and read
// them back; nothing is laid out or drawn.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public float planeDistance = 100f;
		public float scaleFactor = 1f;
		public bool overrideSorting;
		public int sortingOrder;
		/// <summary>The canvas's area in screen pixels: the whole screen here.</summary>
		public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
	}

	public sealed class CanvasGroup : Behaviour
	{
		private float _alpha = 1f;
		public float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private Color _color = Color.white;
		public virtual Color color { get { return _color; } set { _color = value; } }
		public bool raycastTarget = true;
		private Material _material;
		public virtual Material material { get { return _material; } set { _material = value; } }
		public virtual Texture mainTexture { get { return material != null ? material.mainTexture : null; } }
		/// <summary>
		/// Reads the material's texture here and gives null when no material is set, whereas
		/// Unity's Graphic gives its built-in white texture.
		/// </summary>
		public virtual void SetMaterialDirty() { }
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable = true;
	}

	public class Text : MaskableGraphic
	{
		private string _text = "";
		public virtual string text { get { return _text; } set { _text = value ?? ""; } }
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool supportRichText = true;
		public bool resizeTextForBestFit;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		public Sprite sprite;
		private Sprite _overrideSprite;
		public Sprite overrideSprite { get { return _overrideSprite != null ? _overrideSprite : sprite; } set { _overrideSprite = value; } }
		public Type type;
		public FillMethod fillMethod = FillMethod.Radial360;
		public bool fillClockwise = true;
		public bool preserveAspect;
		private float _fillAmount = 1f;
		public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
		public override Texture mainTexture { get { return overrideSprite != null ? overrideSprite.texture : base.mainTexture; } }
	}

	public abstract class BaseMeshEffect : UIBehaviour { }

	public class Shadow : BaseMeshEffect
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance = new Vector2(1f, -1f);
		public bool useGraphicAlpha = true;
	}

	public class Outline : Shadow { }
}
