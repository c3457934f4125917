// Stands in for TextMeshPro (TMPro). Here: text components that hold their text (and, through Graphic,
// their colour) and draw nothing.
namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public virtual string text { get; set; }
    }

    /// <summary>TextMeshPro text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>TextMeshPro text in the 3D world.</summary>
    public class TextMeshPro : TMP_Text
    {
    }
}
