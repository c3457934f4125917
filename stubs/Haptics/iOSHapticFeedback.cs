// Stands in for iOS Haptic Feedback (global namespace). There is no vibration motor here: triggering
// feedback does nothing.
public class iOSHapticFeedback
{
    public enum iOSFeedbackType
    {
        SelectionChange
    }

    private static iOSHapticFeedback instance;

    public static iOSHapticFeedback Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new iOSHapticFeedback();
            }
            return instance;
        }
    }

    public void Trigger(iOSFeedbackType feedbackType)
    {
    }
}
