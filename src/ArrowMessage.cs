/*
 * Drives a single on-screen arrow that steers the local player back toward the play zone or the
 * safe zone. Each LateUpdate measures the player's flat distance to the play zone, then to the
 * safe zone, and picks the first one the player is outside of; otherwise the arrow turns off. The
 * chosen mode shows or hides the visual, and a mode change clears the message text and sets the
 * material's "_Flash" value. In AR mode the arrow floats beside the player. Otherwise
 * FixScreenPositioning can pin it to the screen point recorded in Awake.
 */
using TMPro;
using UnityEngine;

public partial class Arrow : MonoBehaviour
{
    private Arrow.Mode mode;
    private UnityEngine.Vector3 targetPoint;
    private UnityEngine.Vector3 targetVector;
    /// <summary>
    /// Compared against mode so that the text and flash updates run only on the frame the mode
    /// changes.
    /// </summary>
    private Arrow.Mode lastMode;
    private float targetRadius;
    public static Arrow _instance;
    private UnityEngine.Vector3 desiredScreenPoint;
    private float desiredScreenDist;
    public GameObject visual;
    public TextMeshProUGUI arrowMessageText;
    public Material pointerMat = new Material((Shader)null);

    void Awake()
    {
        _instance = this;
        // Records where the arrow sits on screen and two thirds of its camera distance. For
        // example, a distance of 10 is stored as 6.7.
        desiredScreenPoint =
                Camera.main
            .WorldToScreenPoint(
            this.transform.position);
        desiredScreenDist =
            Vector3.Distance(
                Camera.main.transform.position, this.transform.position) * 0.67f;
    }
    public static Arrow Instance()
    {
        return _instance;
    }

    /// <summary>
    /// Casts a ray through the saved screen point and places the arrow at the saved distance along
    /// it. This keeps the arrow at the same screen spot after the camera moves. It has no effect in
    /// AR mode.
    /// </summary>
    public void FixScreenPositioning()
    {
        if (!GameController.arMode)
        {
            transform.position =
                Camera.main
                .ScreenPointToRay(desiredScreenPoint)
                .GetPoint(
                    desiredScreenDist);
        }
    }


    void Start()
    {
        visual.SetActive(false);
        arrowMessageText.text = string.Empty;
        pointerMat.SetInt(
            "_Flash", 0);
    }

    private void LateUpdate()
    {
        if (NetworkedPlayer.myPlayer == null)
        {
            // With no local player the mode is OFF, and the OFF case returns before anything reads
            // the player's transform.
            mode = Mode.OFF;
        }
        else
        {
            bool targetChosen = false;
            if (PlayAreaWall.playZoneActive && 
                PlayAreaWall.playZoneRadius > 0)
            {
                targetPoint = PlayAreaWall.playZoneCenter;
                // Matching the player's height makes the distance check horizontal. For example, a
                // player at (10, 0, 0) with a zone at the origin of radius 5 is 10 away, which is
                // more than 5, so the mode is PLAY.
                targetPoint.y = NetworkedPlayer.myPlayer.transform.position.y;
                targetRadius = PlayAreaWall.playZoneRadius;
                targetVector =
                    targetPoint - 
                    NetworkedPlayer.myPlayer.transform.position;
                if (targetVector.magnitude > targetRadius)
                {
                    mode = Mode.PLAY;
                    targetChosen = true;
                }
            }
            
            // The play zone wins when the player is outside both zones.
            if (!targetChosen &&
                PlayAreaWall.safeZoneActive &&
                PlayAreaWall.safeZoneRadius > 0)
            {
                targetPoint = PlayAreaWall.safeZoneCenter;
                targetPoint.y = NetworkedPlayer.myPlayer.transform.position.y;
                targetRadius = PlayAreaWall.safeZoneRadius;
                targetVector =
                    targetPoint -
                    NetworkedPlayer.myPlayer.transform.position;
                if (targetVector.magnitude > targetRadius)
                {
                    mode = Mode.SAFE;
                    targetChosen = true;
                }
            }
            if (!targetChosen)
            {
                mode = Mode.OFF;
            }
        }

        // PLAY sets "_Flash" to 1 and SAFE sets it to 0. OFF sets it to 1 and also hides the
        // visual.
        switch (mode)
        {
            case Mode.OFF:
                if (visual.activeSelf) visual.SetActive(false);
                if (lastMode != mode)
                {
                    arrowMessageText.text = string.Empty;
                    pointerMat.SetInt(
                        "_Flash", 1);
                }
                lastMode = mode;
                return;
            case Mode.PLAY:
                if (!visual.activeSelf) visual.SetActive(true);
                if (lastMode != mode)
                {
                    arrowMessageText.text = string.Empty;
                    pointerMat.SetInt(
                        "_Flash", 1);
                }
                break;
            case Mode.SAFE:
                if (!visual.activeSelf) visual.SetActive(true);
                if (lastMode != mode)
                {
                    arrowMessageText.text = string.Empty;
                    pointerMat.SetInt(
                        "_Flash", 0);
                }
                break;
        }
        if (GameController.arMode)
        {
            // Places the arrow 2 units above the player and 3 units along the horizontal direction
            // to the target.
            transform.position =
                NetworkedPlayer.myPlayer.transform.position +
                Vector3.up * 2 + targetVector.normalized * 3;
        }

        // The target vector is longer than a positive radius whenever the arrow is shown, so the
        // look direction is never zero.
        transform.rotation =
            Quaternion.LookRotation(
                targetVector, Vector3.up);

        lastMode = mode;
    }

    /// <summary>
    /// What the arrow points at: nothing, the play area, or the safe zone.
    /// </summary>
    public enum Mode
    {
        OFF,
        PLAY,
        SAFE
    }
}
