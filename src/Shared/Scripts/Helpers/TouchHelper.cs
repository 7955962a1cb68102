using UnityEngine;

namespace Welvalin.Shared.Scripts.Helpers
{
    public static class TouchHelper
    {
        public static int LayerMaskByName(string layerName)
        {
            return 1 << LayerMask.NameToLayer(layerName);
        }

        public static bool IsChildOf(Transform parent, Transform child)
        {
            for (var current = child; current != null; current = current.parent)
            {
                if (current == parent)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
