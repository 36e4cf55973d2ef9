using UnityEngine;
using UnityEngine.Audio;

namespace Helper.UI
{
    /// <summary>
    /// Setting used only for Audio Volumes.
    /// </summary>
    public class VolumeSetting : SliderSetting
    {
        #region Serializable Fields
        /// <summary>
        /// Audio Mixer Group of the game.
        /// </summary>
        public AudioMixerGroup group;
        /// <summary>
        /// Parameter of the audio mixer.
        /// </summary>
        public string parameter;
        /// <summary>
        /// Minimum decible value.
        /// </summary>
        public float min;
        /// <summary>
        /// Max decible value.
        /// </summary>
        public float max;
        #endregion

        #region Unity Callbacks
        /// <summary>
        /// Sets the audio volume.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // Applies the inspector slider value to the mixer at once, before any saved value is
            // loaded.
            SetVolume(m_slider.value);
        }

        /// <summary>
        /// Sets the audio volume.
        /// </summary>
        /// <param name="value">The new value.</param>
        public override void InitializeValue(object value)
        {
            base.InitializeValue(value);
            // Uses the same float cast as the base. When the slider value changes there, the
            // change callback also calls SetVolume.
            SetVolume((float)value);
        }
        #endregion

        #region Virtual Methods
        #region Override
        /// <summary>
        /// Gets called when a change is made to the slider value.
        /// </summary>
        /// <param name="value">The new value.</param>
        protected override void OnValueChanged(float value)
        {
            base.OnValueChanged(value);
            SetVolume(value);
        }
        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// Sets the volume of the audio mixer group to the decible value.
        /// </summary>
        /// <param name="value">The new value.</param>
        private void SetVolume(float value)
        {
            // The slider is used as a 0–1 fraction between min and max decibels: min -40, max 0
            // and value 0.5 give -20. Exactly 0 sends -80 instead of min.
            if (value == 0)
            {
                group.audioMixer.SetFloat(parameter, -80);
            }
            else
            {
                // Mathf.Lerp clamps the fraction to 0–1, so slider values outside that range
                // saturate at min or max.
                group.audioMixer.SetFloat(parameter, Mathf.Lerp(min, max, value));
            }
        }
        #endregion
    }
}
