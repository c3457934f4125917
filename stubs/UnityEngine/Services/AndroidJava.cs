// Stands in for Unity's Java bridge (AndroidJavaClass, AndroidJavaObject, AndroidJavaRunnable). There is no
// Java side here: calls reach nothing, do nothing and return default values (null for objects). The
// UnityPlayer's static currentActivity is a stand-in activity that prints each call it receives.
namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : System.IDisposable
    {
        private bool isActivity;

        public AndroidJavaObject(string className, params object[] args)
        {
        }

        protected AndroidJavaObject()
        {
        }

        public void Call(string methodName, params object[] args)
        {
            Call<object>(methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            if (isActivity)
                Debug.Log("Android activity: " + methodName + "(" + string.Join(", ", args) + ") reaches no Java side");
            return default(ReturnType);
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return default(ReturnType);
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            return default(FieldType);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (fieldName == "currentActivity" && typeof(FieldType) == typeof(AndroidJavaObject))
                return (FieldType)(object)new AndroidJavaObject { isActivity = true };
            return default(FieldType);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
