/*
 * Slides this object with DOTween to the local positions of the menuIN and menuOut markers, taking
 * one second each way. Both moves cache the transform when needed, so they can be called before
 * Start has cached it. Entering also fires the animator's reset trigger when an animator is set.
 */
using DG.Tweening;
using UnityEngine;

namespace Tool
{
    public class TweenEvent : MonoBehaviour
    {
        public Transform menuIN;
        public Transform menuOut;

        private Transform m_Transform;

        public Animator animator;

        void Start()
        {
            m_Transform = this.transform;
            DOTween.Init();
        }

        [ContextMenu("-Enter")]
        public void EnterMenu()
        {
            if (!m_Transform) { m_Transform = this.transform; }
            if (animator)
            {
                animator.SetTrigger("reset");
            }
            m_Transform.DOLocalMove(menuIN.localPosition, 1.0f);
        }


        [ContextMenu("-Exit")]
        public void ExitMenu()
        {
            if (!m_Transform) { m_Transform = this.transform; }
            m_Transform.DOLocalMove(menuOut.localPosition, 1.0f);
        }
    }
}
