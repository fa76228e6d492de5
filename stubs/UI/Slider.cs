// Stand-in for the engine's UI Slider (UnityEngine.UI): a value kept between minValue and
// maxValue that raises onValueChanged when it changes. Dragging is a host part: the host sets
// value as a drag would.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
            public SliderEvent()
            {
            }
        }

        [SerializeField]
        private float m_MinValue = 0f;

        [SerializeField]
        private float m_MaxValue = 1f;

        [SerializeField]
        private float m_Value = 0f;

        [SerializeField]
        private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                Set(m_Value, true);
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                Set(m_Value, true);
            }
        }

        public float value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        public void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        /// <summary>
        /// The value is only clamped here; Unity's Slider also rounds it when its wholeNumbers
        /// option is set, and this stub has no such option.
        /// </summary>
        private void Set(float input, bool notify)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (newValue == m_Value)
            {
                return;
            }
            m_Value = newValue;
            if (notify)
            {
                m_OnValueChanged.Invoke(newValue);
            }
        }
    }
}
