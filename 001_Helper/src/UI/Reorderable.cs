using Helper.Animation;
using System;
using UnityEngine;

namespace Helper.UI
{
    /// <summary>
    /// An element containing a animation and a position with an active state.
    /// </summary>
    public class Reorderable : MonoBehaviour
    {
        #region Serializable Fields
        /// <summary>
        /// Animation to use when changing state.
        /// </summary>
        public AnimationBase animation;
        /// <summary>
        /// Sets the start state.
        /// </summary>
        public bool startActive = false;
        #endregion

        #region Variables
        /// <summary>
        /// The state of the object.
        /// </summary>
        private bool m_active;
        /// <summary>
        /// MoveTo animation component.
        /// </summary>
        private MoveToUI m_moveTo;
        /// <summary>
        /// RectTransform component.
        /// </summary>
        private RectTransform m_rectTransform;
        #endregion

        #region Events
        /// <summary>
        /// Called when the object have change its active state.
        /// </summary>
        public event Action OnChange;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the active state.
        /// </summary>
        public bool active
        {
            get
            {
                return m_active;
            }
        }
        /// <summary>
        /// Gets the MoveTo component.
        /// </summary>
        public MoveToUI moveTo
        {
            get
            {
                return m_moveTo;
            }
        }
        /// <summary>
        /// Gets the RectTransform component.
        /// </summary>
        public RectTransform rectTransform
        {
            get
            {
                return m_rectTransform;
            }
        }
        #endregion

        #region Unity Callbacks
        /// <summary>
        /// Initializes components.
        /// </summary>
        private void Awake()
        {
            m_rectTransform = GetComponent<RectTransform>();
            // Reuses an existing MoveToUI, so ReorderablesManager drives a single mover per
            // object.
            m_moveTo = GetComponent<MoveToUI>();
            if (m_moveTo == null)
            {
                m_moveTo = gameObject.AddComponent<MoveToUI>();
            }
        }

        /// <summary>
        /// Disables the object and sets it active if startActive is to true.
        /// </summary>
        private void Start()
        {
            // Every Reorderable starts hidden, whatever its scene state.
            gameObject.SetActive(false);
            if (startActive)
            {
                // m_active is forced false so SetActive(true) does not return early and raises
                // OnChange, which makes the manager lay it out.
                m_active = false;
                SetActive(true);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Changes the state and plays an animation.
        /// </summary>
        /// <param name="value">The future state.</param>
        public void SetActive(bool value)
        {
            // Repeating the current state does nothing and raises no OnChange.
            if (m_active == value) return;

            if (value)
            {
                gameObject.SetActive(true);
                if (animation != null) animation.Play();
            }
            else
            {
                if (animation != null)
                {
                    // The GameObject stays active until the rewind ends, but m_active flips now,
                    // so the manager closes the gap at once.
                    animation.Rewind(() =>
                    {
                        gameObject.SetActive(false);
                    });
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
            // The state is set before OnChange, so listeners read the new active flag.
            m_active = value;

            if (OnChange != null)
            {
                OnChange();
            }
        }
        /// <summary>
        /// Translates the object to a string for debuging.
        /// </summary>
        public override string ToString()
        {
            return "active : " + m_active;
        }
        #endregion
    }
}
