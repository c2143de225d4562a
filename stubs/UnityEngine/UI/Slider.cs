// Stand-in for Unity's UI: Slider (value kept within minValue..maxValue) and Scrollbar (value 0..1).
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] RectTransform m_FillRect;
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] protected float m_Value;

        public RectTransform fillRect { get { return m_FillRect; } set { m_FillRect = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
        /// <summary>
        /// This stub only clamps. Unity's Slider also rounds when wholeNumbers is set and raises
        /// onValueChanged on a change.
        /// </summary>
        public virtual float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); } }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] RectTransform m_HandleRect;
        [SerializeField] float m_Value;

        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }
}
