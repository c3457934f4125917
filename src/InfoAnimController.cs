/*
 * Shows short messages by setting a text and playing an animation. A single static instance set in
 * Awake serves callers through Instance().
 */
using UnityEngine;
using UnityEngine.UI;

public partial class InfoAnimController : MonoBehaviour
{
    private static InfoAnimController infoAnimController;
    public Text text;
    public Animation anim;

    public static InfoAnimController Instance()
    {
        return infoAnimController;
    }

    void Awake ()
    {
        // The last instance to wake wins. Instance() returns null before any Awake.
        infoAnimController = this;
    }

    public void ShowInfo(string s)
    {
        text.text = s;
        anim.Play();
    }

    public void ShowLocalizedInfo(string id)
    {
        text.text = Localizer.String(id, false);
        anim.Play();
    }
}
