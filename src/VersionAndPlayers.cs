/*
 * Drives a label through a looping state machine, advancing at most one step per Update. It fades
 * in the game version and holds it. Once enough players are online, it fades out, shows the player
 * count, holds that, fades out and starts over. The label starts fully transparent in Awake. Only
 * step records the phase, so each fade or wait resumes where the last frame left off. Fades are
 * per-frame Lerps at 5 × deltaTime toward the cached opaque and clear colours.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toggles between showing the current software version and player count
/// </summary>
public partial class VersionAndPlayers : MonoBehaviour
{
    private int step;
    private UnityEngine.Color textClearColor;
    private UnityEngine.Color textOpaqueColor;
    private float timeout;
    private int playerCount;
    public Text text;

    void Awake()
    {
        textOpaqueColor = text.color;
        textClearColor = new Color(text.color.r, text.color.g, text.color.b, 0.0f);
        text.color = textClearColor;
    }

    void Update()
    {
        switch (step)
        {
            case 0:
                // Every "dr" is removed from the version string before it is passed to the
                // localized lookup.
                text.text = Localizer.String("gr_17", true, NetworkManagerTorrinex.Instance().GameVersion().Replace("dr", string.Empty));
                step++;
                break;
            case 1:
                // Color's == compares approximately, so the repeated Lerp does eventually count as
                // equal and the hold can start.
                if (text.color != textOpaqueColor)
                {
                    text.color = Color.Lerp(text.color, textOpaqueColor, 5f * Time.deltaTime);
                }
                else
                {
                    timeout = Time.time + 5.0f;
                    step++;
                }
                break;
            case 2:
                // The player count is checked only every 5 seconds. With fewer than 10 players,
                // offline mode or no ready connection, the version stays up and the wait restarts.
                if (Time.time >= timeout)
                {
                    playerCount = PhotonNetwork.countOfPlayers;
                    if (PhotonNetwork.connectedAndReady && !NetworkManagerTorrinex.IsInOfflineMode() && playerCount >= 10)
                    {
                        step++;
                    }
                    else
                    {
                        timeout = Time.time + 5.0f;
                    }
                }
                break;
            case 3:
                // The fade-out stops at alpha 0.05 and snaps to clear, since a Lerp alone only
                // approaches zero.
                if (text.color.a > 0.05f)
                {
                    text.color = Color.Lerp(text.color, textClearColor, 5f * Time.deltaTime);
                }
                else
                {
                    text.color = textClearColor;
                    step++;
                }
                break;
            case 4:
                // E.g. 1 gives "1 PLAYER ONLINE" and 12 gives "12 PLAYERS ONLINE".
                text.text = string.Format("{0} PLAYER{1} ONLINE", playerCount, (playerCount != 1 ? "S" : string.Empty));
                step++;
                break;
            case 5:
                if (text.color != textOpaqueColor)
                {
                    text.color = Color.Lerp(text.color, textOpaqueColor, 5f * Time.deltaTime);
                }
                else
                {
                    timeout = Time.time + 5.0f;
                    step++;
                }
                break;
            case 6:
                if (Time.time >= timeout)
                {
                    step++;
                }
                break;
            case 7:
                if (text.color.a > 0.05f)
                {
                    text.color = Color.Lerp(text.color, textClearColor, 5f * Time.deltaTime);
                }
                else
                {
                    text.color = textClearColor;
                    step++;
                }
                break;
            case 8:
                // Returning to 0 rebuilds the version text on the next frame.
                step = 0;
                break;
            default:
            {
                return;
            }
        }
    }
}
