// Stand-in for the engine's Java bridge (UnityEngine.AndroidJavaClass / AndroidJavaObject): answers as
// a phone that has Google Play services (isGooglePlayServicesAvailable gives 0, SUCCESS).
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly string m_className;

        public AndroidJavaObject(string _className)
        {
            m_className = _className;
        }

        // Objects answer with further plain objects; numbers with 0, the platform's success code.
        public T Call<T>(string _methodName, params object[] _args)
        {
            return Answer<T>(_methodName);
        }

        public T CallStatic<T>(string _methodName, params object[] _args)
        {
            return Answer<T>(_methodName);
        }

        public T GetStatic<T>(string _fieldName)
        {
            return Answer<T>(_fieldName);
        }

        private T Answer<T>(string _member)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(m_className + "." + _member);
            }
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string _className) : base(_className)
        {
        }
    }
}
