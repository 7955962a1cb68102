/*
 * Holds an inspector-assigned array of RectTransform panels.
 */
using UnityEngine;

namespace Welvalin.Shared.Scripts.Panels
{
    public class TopScreenPanels : MonoBehaviour
    {
        [SerializeField] private RectTransform[] _panels;

        private void Awake()
        {
        }
    }
}
