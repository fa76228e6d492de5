// Stand-in for the community script Singleton<T> (outside code, global namespace): a
// MonoBehaviour base whose static Instance is the scene's object of type T, found (inactive ones
// included) on first use and kept until it is destroyed.
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_Instance;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<T>(true);
            }
            return s_Instance;
        }
    }
}
