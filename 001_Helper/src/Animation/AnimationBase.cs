using System;
using System.Collections;
using UnityEngine;

namespace Helper.Animation
{
    /// <summary>
    /// Base of the animations: moves a time between 0 and 1 over the duration, forward on Play and
    /// back on Rewind, and exposes the curve's value at that time as progress.
    /// </summary>
    public abstract class AnimationBase : MonoBehaviour
    {
        #region Serializable Fields
        [SerializeField] float m_duration = 1;
        [SerializeField] AnimationCurve m_curve = AnimationCurve.Linear(0, 0, 1, 1);
        #endregion

        #region Variables
        float m_time;
        bool m_forward;
        bool m_valuesSet;
        bool m_destroyOnEnd;
        Action m_callback;
        #endregion

        #region Properties
        /// <summary>
        /// The curve's value at the current time, not clamped.
        /// </summary>
        protected float progress
        {
            get
            {
                return m_curve.Evaluate(m_time);
            }
        }
        #endregion

        #region Unity Callbacks
        protected virtual void Awake()
        {
            // Idle until played, so a subclass never writes its property before SetValues.
            enabled = false;
        }

        protected virtual void Update()
        {
            // Called directly by ResetProgress while stopped: the time stays where it is.
            if (!enabled) return;
            m_time = Mathf.Clamp(m_time + (m_forward ? 1 : -1) * Time.deltaTime / m_duration, 0, 1);
            if (m_time != (m_forward ? 1 : 0)) return;
            enabled = false;
            Action callback = m_callback;
            m_callback = null;
            if (callback != null) callback();
            if (m_destroyOnEnd) Destroy(this);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Takes "Duration" (float) and "Curve" (AnimationCurve) when present.
        /// </summary>
        public virtual void Initialize(Hashtable hastable)
        {
            if (hastable.Contains("Duration"))
                m_duration = (float)hastable["Duration"];
            if (hastable.Contains("Curve"))
                m_curve = (AnimationCurve)hastable["Curve"];
        }

        /// <summary>
        /// Reads the values the animation starts from.
        /// </summary>
        protected virtual void SetValues()
        {

        }

        public void Play()
        {
            Play(null);
        }

        public void Play(Action callback)
        {
            Run(true, callback);
        }

        public void Rewind()
        {
            Rewind(null);
        }

        public void Rewind(Action callback)
        {
            Run(false, callback);
        }

        /// <summary>
        /// Stops and puts the time back to 0; the object shows its start state at once.
        /// </summary>
        public void ResetProgress()
        {
            enabled = false;
            m_time = 0;
            if (m_valuesSet) Update();
        }

        /// <summary>
        /// Forgets the values read, so the next Play reads them again, without moving the object.
        /// </summary>
        public void ResetAll()
        {
            m_valuesSet = false;
            ResetProgress();
        }

        private void Run(bool forward, Action callback)
        {
            if (!m_valuesSet)
            {
                m_valuesSet = true;
                SetValues();
            }
            m_forward = forward;
            // The callback runs at the end, in a later Update, never in here.
            m_callback = callback;
            enabled = true;
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Gets or adds a T on the target, initializes it with the parameters and plays it.
        /// </summary>
        public static T Create<T>(GameObject target, Hashtable parameters, bool destroyOnEnd) where T : AnimationBase
        {
            T animation = target.GetComponent<T>();
            if (animation == null) animation = target.AddComponent<T>();
            animation.Initialize(parameters);
            animation.ResetAll();
            animation.m_destroyOnEnd = destroyOnEnd;
            animation.Play();
            return animation;
        }

        /// <summary>
        /// Rewinds from while it plays to; onEnd runs once when to has ended.
        /// </summary>
        public static void Transition(AnimationBase from, AnimationBase to, Action onEnd)
        {
            from.Rewind();
            to.Play(onEnd);
        }
        #endregion
    }
}
