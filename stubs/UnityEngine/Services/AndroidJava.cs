// Stands in for Unity's Java bridge (AndroidJavaClass, AndroidJavaObject, AndroidJavaRunnable). There is no
// Java side here: calls reach nothing, do nothing and return default values (null for objects).
namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : System.IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        protected AndroidJavaObject()
        {
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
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
