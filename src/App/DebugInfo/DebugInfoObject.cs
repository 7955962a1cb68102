/*
 * Base class for panels hosted by DebugPanel, which sets FontSize once and then calls DrawGui with
 * the top offset on each GUI pass.
 */
using UnityEngine;

namespace Welvalin.App.DebugInfo
{
    public abstract class DebugInfoObject : MonoBehaviour
    {
        #region Properties

        public int FontSize { get; set; }

        #endregion

        #region Methods

        public abstract void DrawGui(float offset);
        
        #endregion
    }
}
