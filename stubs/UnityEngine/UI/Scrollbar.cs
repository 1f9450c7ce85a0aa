// Stand-in for the Unity engine: the UI Selectable and Scrollbar controls. A Scrollbar keeps its
// value (0..1, snapped to numberOfSteps) and reports changes through onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_Value;
        [SerializeField] private float m_Size = 0.2f;
        [SerializeField] private int m_NumberOfSteps;
        [SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public float value
        {
            get
            {
                float v = m_Value;
                if (m_NumberOfSteps > 1) v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
                return v;
            }
            set
            {
                float old = this.value;
                m_Value = Mathf.Clamp01(value);
                if (this.value != old) m_OnValueChanged.Invoke(this.value);
            }
        }

        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
        /// <summary>
        /// Only stores the count: value reads snap to it, but onValueChanged stays silent, while
        /// Unity's Scrollbar re-applies its value here, which can raise onValueChanged.
        /// </summary>
        public int numberOfSteps { get { return m_NumberOfSteps; } set { m_NumberOfSteps = value; } }
        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
    }
}
