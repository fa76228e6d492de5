// Stand-in for the engine's UI Selectable and Button (UnityEngine.UI): the interactable flag
// and the click event. Selection and pointer input are a host part: the start and the tests
// click a button with the stand-in-only Press().
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Image image => GetComponent<Image>();

        public virtual void Select()
        {
        }

        /// <summary>
        /// Whether a person can use it now: interactable, active and enabled.
        /// </summary>
        internal bool CanBeUsed()
        {
            return interactable && enabled && gameObject.activeInHierarchy;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
            public ButtonClickedEvent()
            {
            }
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>
        /// Stand-in only: a person's click. Raises onClick when the button can be used (interactable,
        /// active in the hierarchy, enabled); returns whether it did.
        /// </summary>
        public bool Press()
        {
            if (!CanBeUsed())
            {
                return false;
            }
            m_OnClick.Invoke();
            return true;
        }
    }
}
