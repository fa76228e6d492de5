// Stand-in for the engine's UI ScrollRect (UnityEngine.UI): the scroll position only (0..1 on
// each axis); nothing is laid out or drawn.
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        [SerializeField]
        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set { m_NormalizedPosition = value; }
        }
    }
}
