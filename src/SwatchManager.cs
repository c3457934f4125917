/*
 * Single-instance holder of head and body color swatch images; Awake registers the latest
 * instance, and the setters recolor one swatch by index.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class SwatchManager : MonoBehaviour
{
    private static SwatchManager swatchManager;
    public Image[] headColors;
    public Image[] bodyColors;

    void Awake()
    {
        swatchManager = this;
    }

    public static SwatchManager Instance()
    {
        return swatchManager;
    }
    
    public void SetHeadColor(int colNum, Color color)
    {
        // colNum must be within the array bounds.
        headColors[colNum].color = color;
    }

    public void SetBodyColor(int colNum, Color color)
    {
        bodyColors[colNum].color = color;
    }
}
