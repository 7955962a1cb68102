/*
 * Keeps a static reference to the last awakened instance and forwards activation calls to its fog
 * sections. Start passes the found Level to every section, and ActivateFogArea starts the timed
 * variant only for sections lying inside the given rectangles.
 */
using UnityEngine;

namespace Welvalin.Arkanoid
{
    public class FogController : MonoBehaviour
    {
        /// <summary>
        /// Канал(ы) Fog(ов)
        /// </summary>
        [SerializeField]
        FogSection[] _fogSections;

        private static FogController _sFogController;

        public static FogController Instance => _sFogController;

        public FogSection[] FogSections
        {
            get => _fogSections;
            set => _fogSections = value;
        }

        Transform _transform;

        public Transform Transform => _transform ?? (_transform = transform);

        /// <summary>
        /// Инкапсулирвоанный экземпляр ссылки уровня
        /// </summary>
        Level _level;

        /// <summary>
        /// Инкапсулированный экземпляр ссылки уровня
        /// </summary>
        private Level Level => _level ?? (_level = FindObjectOfType<Level>());

        private void Awake()
        {
            _sFogController = this;
        }

        void Start()
        {
            foreach(var fogSection in FogSections)
                fogSection.Init(Level);
        }

        public void ActivateFogArea(Bricks.BrickSkills.Region[] regions, float time)
        {
            for(int k = 0; k < regions.Length; k++)
               for(int i = 0; i < _fogSections.Length; i++)
                {
                    var localPos = _fogSections[i].Transform.localPosition;
                    // Size acts as half-extents, with Size.y applied to the z axis: Position
                    // (2,0,3) and Size (1,0.5) accept x from 1 to 3 and z from 2.5 to 3.5, edges
                    // included. A section inside several regions is activated once per region,
                    // each call restarting its timer.
                    if (localPos.x >= regions[k].Position.x - regions[k].Size.x && 
                        localPos.x <= regions[k].Position.x + regions[k].Size.x && 
                        localPos.z >= regions[k].Position.z - regions[k].Size.y &&
                        localPos.z <= regions[k].Position.z + regions[k].Size.y)
                    {
                        _fogSections[i].Activate(time);
                    }
                }
        }

        /// <summary>
        /// Starts the default fog on every section, without a play timer.
        /// </summary>
        public void Activate()
        {
            foreach (var fogSection in FogSections)
                fogSection.Activate();
        }

        public void Inactivate()
        {
            foreach (var fogSection in FogSections)
                fogSection.Inactivate();
        }
    }
}
