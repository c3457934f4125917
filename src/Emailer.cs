/*
 * Opens the device mail client through a mailto link, filling in the subject and a body extended
 * with the device model and operating system; the first Emailer to wake becomes the static
 * instance.
 */
using UnityEngine;

public partial class Emailer : MonoBehaviour
{
    private static Emailer emailer;
    public string subject = string.Empty;
    public string body;

    public static Emailer Instance()
    {
        return emailer;
    }

    /// <summary>
    /// Later instances leave the existing one in place, and Instance() returns null until some
    /// Emailer has woken.
    /// </summary>
    void Awake()
    {
        if (emailer == null)
        {
            emailer = this;
        }
    }

    public void SendEmail()
    {
        string email = "support@game-studio.example";
        string subject = MyEscapeURL(this.subject);
        string body = MyEscapeURL(this.body
            + "\n\nDevice Info:\n" + SystemInfo.deviceModel + "\n" + SystemInfo.operatingSystem);
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
