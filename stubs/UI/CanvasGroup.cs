// Stand-in for the engine's CanvasGroup (namespace UnityEngine, shipped with the UI): the group's
// alpha (kept between 0 and 1), interactable and blocksRaycasts flags. Nothing is drawn;
// Selectable and Button read interactable as the engine does.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;

        [SerializeField]
        private bool m_Interactable = true;

        [SerializeField]
        private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }
}
