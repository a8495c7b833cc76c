using UnityEngine;

/// <summary>
/// Base of the scene's managers. Instance is the scene's object of type T, looked up the first
/// time it is asked for, so no manager has to register itself in Awake. A destroyed instance
/// compares equal to null and is looked up again.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<T>();
            }

            return s_instance;
        }
    }
}
