// Stand-in for the community script Singleton<T> (outside code, global namespace): the
// MonoBehaviour base that the project's single-instance scripts derive from.
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
}
