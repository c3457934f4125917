using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pop-up that confirms a reward or purchase to the player with a message.
/// </summary>
public class ConfirmationWindow : MonoBehaviour
{
    public GameObject window;
    public Text messageText;

    private static ConfirmationWindow confirmationWindow;

    public static ConfirmationWindow Instance()
    {
        return confirmationWindow;
    }

    void Awake()
    {
        confirmationWindow = this;
    }

    public void Open(string message)
    {
        if (messageText != null)
        {
            messageText.text = message;
        }

        Debug.LogFormat("Confirmation: {0}", message);

        if (window != null)
        {
            window.SetActive(true);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }
}
