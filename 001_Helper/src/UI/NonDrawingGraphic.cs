using UnityEngine;
using UnityEngine.UI;

namespace Helper.UI
{
    /// <summary>
    /// Non drawing graphic.
    /// </summary>
    public class NonDrawingGraphic : Graphic
    {
        #region Methods
        /// <summary>
        /// Sets the material dirty.
        /// </summary>
        public override void SetMaterialDirty() { return; }
        /// <summary>
        /// Sets the vertices dirty.
        /// </summary>
        public override void SetVerticesDirty() { return; }
        #endregion
        #region Overrides
        /// <summary>
        /// Clears the lists.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // An empty mesh draws nothing, but the component is still a Graphic and can act as a
            // raycast target that blocks clicks.
            vh.Clear();
        }
        #endregion
    }
}
