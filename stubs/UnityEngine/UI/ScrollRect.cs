// Stand-in for the Unity engine: the UI ScrollRect. Dragging (the handler calls the host part or
// a test makes) moves the content along the enabled axes; after the drag it glides on with its
// velocity, slowing as the engine's inertia does, and each move is reported through
// onValueChanged with the normalized position. No elasticity or clamping.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private const float DecelerationRate = 0.135f;

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private bool m_Dragging;
        private Vector2 m_ContentStart;
        private Vector2 m_PrevPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>0..1 on each axis: how far the content has been scrolled through the view.</summary>
        public Vector2 normalizedPosition
        {
            get
            {
                RectTransform view = transform as RectTransform;
                if (m_Content == null || view == null) return Vector2.zero;
                Vector3[] c = new Vector3[4];
                m_Content.GetWorldCorners(c);
                Vector2 min = view.InverseTransformPoint(c[0]), max = view.InverseTransformPoint(c[2]);
                Rect v = view.rect;
                Vector2 result = Vector2.zero;
                for (int i = 0; i < 2; i++)
                {
                    float hidden = (max[i] - min[i]) - v.size[i];
                    result[i] = hidden <= 0f ? 0f : (v.min[i] - min[i]) / hidden;
                }
                return result;
            }
        }

        public void StopMovement() { velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            velocity = Vector2.zero;
            m_Dragging = true;
            m_ContentStart = m_Content.anchoredPosition;
            m_PrevPosition = m_ContentStart;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            // This uses the raw screen delta from the press point. Unity first converts the
            // pointer into the view's local space, so on a scaled or rotated canvas the content
            // moves by a different amount here.
            Vector2 delta = eventData.position - eventData.pressPosition;
            SetContentPosition(m_ContentStart + delta);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            Vector2 position = m_Content.anchoredPosition;
            if (m_Dragging)
            {
                if (dt > 0f) velocity = Vector2.Lerp(velocity, (position - m_PrevPosition) / dt, dt * 10f);
            }
            else if (velocity != Vector2.zero)
            {
                // The content always glides on after a drag, because this stub has no inertia
                // switch; Unity glides only while inertia is enabled.
                Vector2 v = velocity * Mathf.Pow(DecelerationRate, dt);
                if (Mathf.Abs(v.x) < 1f) v.x = 0f;
                if (Mathf.Abs(v.y) < 1f) v.y = 0f;
                velocity = v;
                SetContentPosition(position + v * dt);
            }
            m_PrevPosition = m_Content.anchoredPosition;
        }

        private void SetContentPosition(Vector2 position)
        {
            Vector2 current = m_Content.anchoredPosition;
            if (!m_Horizontal) position.x = current.x;
            if (!m_Vertical) position.y = current.y;
            if (position == current) return;
            m_Content.anchoredPosition = position;
            m_OnValueChanged.Invoke(normalizedPosition);
        }
    }
}
