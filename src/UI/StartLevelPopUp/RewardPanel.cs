/*
 * A MonoBehaviour whose parameterless Init performs no work.
 */
using UnityEngine;

namespace UI.StartLevelPopUp
{
    class RewardPanel : MonoBehaviour
    {
        public void Init()
        {
            
        }
    }
}
