// Stands in for Thunder and Lightning (DigitalRuby.ThunderAndLightning): the lightning path script keeps its path objects; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    [System.Serializable]
    public class ReorderableList_GameObject
    {
        public List<GameObject> List;
    }

    public class LightningBoltPathScript : MonoBehaviour
    {
        public ReorderableList_GameObject LightningPath;
    }
}
