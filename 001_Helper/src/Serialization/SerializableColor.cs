using System;
using UnityEngine;

namespace Helper.Serialization
{
    /// <summary>
    /// Holds a Color's channels, since the BinaryFormatter can't store a Color.
    /// </summary>
    [Serializable]
    public class SerializableColor
    {
        #region Variables
        private float m_r, m_g, m_b, m_a;
        #endregion

        public SerializableColor(Color color)
        {
            m_r = color.r;
            m_g = color.g;
            m_b = color.b;
            m_a = color.a;
        }

        #region Properties
        public Color color
        {
            get
            {
                return new Color(m_r, m_g, m_b, m_a);
            }
        }
        #endregion
    }
}
