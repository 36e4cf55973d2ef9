/*
 * Fades a UI Image's alpha from its value when SetValues runs toward m_target, which is set in the
 * inspector or by a "Target" entry passed to Initialize.
 */
using UnityEngine;
using System.Collections;

namespace Helper.Animation
{
    [RequireComponent(typeof(UnityEngine.UI.Image))]
    public class Fade : AnimationBase
    {
        float m_origin;
        [SerializeField][Range(0,1)] float m_target;

        UnityEngine.UI.Image m_image;

        protected override void Awake()
        {
            base.Awake();
            m_image = GetComponent<UnityEngine.UI.Image>();
        }

        public override void Initialize(Hashtable hastable)
        {
            base.Initialize(hastable);
            if (hastable.Contains("Target"))
                m_target = (float)hastable["Target"];
        }

        protected override void SetValues()
        {
            base.SetValues();

            m_origin = m_image.color.a;
        }

        protected override void Update()
        {
            base.Update();
            // Image.color returns a struct copy, so alpha is changed on a local and assigned back.
            // Setting m_image.color.a directly would not compile.
            Color color = m_image.color;
            color.a = Mathf.Lerp(m_origin, m_target, progress);
            m_image.color = color;
        }
    }
}
