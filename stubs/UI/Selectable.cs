// Stand-in for the engine's UI Selectable and Button (UnityEngine.UI): the interactable flag,
// selection, and the click event. Pointer input is a host part: the start and the tests click a
// button with the stand-in-only Press().
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        /// <summary>Stand-in only: the selectable that Select() last selected (the event system's selection).</summary>
        public static Selectable Selected { get; private set; }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Image image => GetComponent<Image>();

        public virtual void Select()
        {
            Selected = this;
        }

        /// <summary>
        /// Whether a person can use it now: interactable, active, enabled, and no parent CanvasGroup
        /// that turns interaction off, as the engine's rule is.
        /// </summary>
        internal bool CanBeUsed()
        {
            if (!interactable || !enabled || !gameObject.activeInHierarchy)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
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
        /// active in the hierarchy, enabled, not in a non-interactable CanvasGroup); returns whether it did.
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
