using UnityEngine;
using UnityEngine.UI;

namespace Helper.UI
{
    /// <summary>
    /// Setting using a slider.
    /// </summary>
    [RequireComponent(typeof(Slider))]
    public abstract class SliderSetting : Setting
    {
        #region Variables
        /// <summary>
        /// Slider component.
        /// </summary>
        protected Slider m_slider;
        /// <summary>
        /// Callback timer.
        /// </summary>
        private float m_timer;
        #endregion

        #region Unity Callbacks
        /// <summary>
        /// Sets the slider component and the value.
        /// </summary>
        protected virtual void Awake()
        {
            m_slider = GetComponent<Slider>();
            m_slider.onValueChanged.AddListener(OnValueChanged);
            // Starts from the slider's inspector value, so a Save before any Load still writes a
            // value.
            value = m_slider.value;
        }

        /// <summary>
        /// Sets the value and the slider value.
        /// </summary>
        /// <param name="value">The new value.</param>
        public override void InitializeValue(object value)
        {
            base.InitializeValue(value);
            // The stored value must be a boxed float, or the cast throws InvalidCastException.
            // Setting the slider to a different value fires onValueChanged, which restarts the
            // save timer.
            m_slider.value = (float)value;
        }
        #endregion

        #region Virtual Methods
        /// <summary>
        /// Gets called when a change is made to the slider value.
        /// </summary>
        /// <param name="value">The new value.</param>
        protected virtual void OnValueChanged(float value)
        {
            this.value = value;
            // Each slider move restarts a 0.7 s countdown. onChanged fires once, 0.7 s after the
            // last move, instead of on every drag step.
            m_timer = 0.7f;
        }
        #endregion

        #region Update
        /// <summary>
        /// Called every frame to update the timer.
        /// </summary>
        protected virtual void Update()
        {
            // The countdown only advances while this component is enabled and updating.
            if (m_timer > 0)
            {
                m_timer -= Time.deltaTime;
                if (m_timer <= 0)
                {
                    OnChanged();
                }
            }
        }
        #endregion
    }
}
