/*
 * Guides AR placement through a step machine. SCAN waits for detected planes, FOUND pauses
 * briefly, PLACE waits for the frame to become active, DONE waits for Accept, and COMPLETE returns
 * to the start menu. Planes add and remove themselves from a list without duplicates, and the
 * steps read its count. AdvanceSetup reports whether the step changed on that call.
 * DismissFailureMessage restarts scanning, and Accept stores the frame's yaw for gameplay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class MenuArSetup : Menu
{
    private ArSetupStep setupStep;
    private System.Collections.Generic.List<ArPlane> planes;
    private ArSetupStep prevSetupStep;
    private float openTime;
    private float foundTime;
    public static MenuArSetup _instance;
    private float completeTime;
    public Transform arFrameTransform;
    public ArModeButton arModeButton;

    /// <summary>
    /// The plane list is built in the constructor, so RegisterPlane works even before Awake runs.
    /// </summary>
    public MenuArSetup()
    {
        planes = new List<ArPlane>();
    }

    protected override void Awake()
    {
        base.Awake();
        _instance = this;
    }

    public static MenuArSetup Instance()
    {
        return _instance;
    }

    public override void OpenMenu()
    {
        if (!ArSupportWrapper.Instance().ArIsSupported())
        {
            return;
        }
    }

    public override void CloseMenu()
    {
    }

    void OnPosition(Gesture g)
    {
    }

    void OnRotate(Gesture g)
    {
    }

    void OnRotateEnd(Gesture g)
    {
    }

    void EnableTouch()
    {
        EasyTouch.On_TouchUp += OnPosition;
        EasyTouch.On_Swipe += OnRotate;
        EasyTouch.On_SwipeEnd += OnRotateEnd;
    }

    void DisableTouch()
    {
        EasyTouch.On_TouchUp -= OnPosition;
        EasyTouch.On_Swipe -= OnRotate;
        EasyTouch.On_SwipeEnd -= OnRotateEnd;
    }

    public void RegisterPlane(ArPlane plane)
    {
        if(!planes.Contains(plane))
        {
            planes.Add(plane);
        }
    }

    public void DeregisterPlane(ArPlane plane)
    {
        planes.Remove(plane);
    }

    void Update()
    {
    }

    /// <summary>
    /// Returns true when the step differs from the one recorded on the previous call. COUNT in
    /// prevSetupStep acts as a marker that is not overwritten here, so the first call after
    /// DismissFailureMessage always reports a change.
    /// </summary>
    bool AdvanceSetup()
    {
        if(prevSetupStep != ArSetupStep.COUNT)
        {
            prevSetupStep = setupStep;
        }

        switch(setupStep)
        {
            case ArSetupStep.SCAN:
                // Example: opened at t=10 with one plane by t=16 gives FOUND, with foundTime 16.
                // With no planes, FAIL comes at t=25 or later. Between 5 and 15 seconds with no
                // planes, nothing changes.
                if(Time.time >= openTime + 5f && planes.Count > 0)
                {
                    setupStep = ArSetupStep.FOUND;
                    foundTime = Time.time;
                }
                else if(Time.time >= openTime + 15f && planes.Count == 0)
                {
                    setupStep = ArSetupStep.FAIL;
                }
                break;

            case ArSetupStep.FOUND:
                if(Time.time >= foundTime + 2f)
                {
                    setupStep = ArSetupStep.PLACE;
                }
                break;

            case ArSetupStep.PLACE:
                // Losing every plane during placement sends setup to FAIL, which returns to FOUND
                // as soon as a plane is registered again.
                if(planes.Count == 0)
                {
                    setupStep = ArSetupStep.FAIL;
                }
                else if(arFrameTransform.gameObject.activeSelf)
                {
                    setupStep = ArSetupStep.DONE;
                }
                break;

            case ArSetupStep.FAIL:
                if(planes.Count > 0)
                {
                    setupStep = ArSetupStep.FOUND;
                    foundTime = Time.time;
                }
                break;

            case ArSetupStep.DONE:
                break;

            case ArSetupStep.COMPLETE:
                if(Time.time >= completeTime + 3f)
                {
                    MenusManager.Instance().OpenMenu(MenuType.START);
                    // COUNT matches no case, so later calls change nothing and return false.
                    setupStep = ArSetupStep.COUNT;
                }
                break;
        }

        if(prevSetupStep != setupStep)
        {
            prevSetupStep = setupStep;
            return true;
        }

        return false;
    }

    public void RepopulateArFrame()
    {
    }
    

    IEnumerator WaitThenChangeLayer(Body b)
    {
        yield return null;
    }

    public void Cancel()
    {
        MenusManager.Instance().OpenMenu(MenuType.START);

        if(GameController.arMode)
        {
            arModeButton.OnPressed();
        }
    }

    public void DismissFailureMessage()
    {
        openTime = Time.time;
        setupStep = ArSetupStep.SCAN;
        prevSetupStep = ArSetupStep.COUNT;
    }

    public void Accept()
    {
        // Works only in DONE, and the frame's Y rotation becomes the stored twist angle.
        if(setupStep == ArSetupStep.DONE)
        {
            GameController.arTwistAngle = arFrameTransform.transform.rotation.eulerAngles.y;

            completeTime = Time.time;
            setupStep = ArSetupStep.COMPLETE;
        }
    }
}
