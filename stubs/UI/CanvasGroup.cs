// Stand-in for the engine's CanvasGroup (namespace UnityEngine, shipped with the UI): the group's
// alpha, kept between 0 and 1. Nothing is drawn.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }
}
