/*
 * Removes a protective wall once no brick of its category remains. It subscribes to the level's
 * brick-destroyed event in Start. After each destroyed brick that has a protective-wall category,
 * it asks the level whether any brick of the wall's own category is left. If none is, it disables
 * the colliders of every child wall section, plays the hide animation, destroys itself one second
 * later and unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Welvalin.Arkanoid;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts.Save.Configs;
using UnityEngine;

namespace Welvalin.Bricks
{
    public class ProtectiveWall : MonoBehaviour
    {
        private static readonly int AppearanceTrigger = Animator.StringToHash("Appearance");
        private static readonly int HideTrigger = Animator.StringToHash("Hide");

        [SerializeField] private Animator _animator;

        private Welvalin.Arkanoid.Level _level;
        private WallConfig _wallConfig;
        /// <summary>
        /// Both lookups are lazy and cached; Level searches the scene with FindObjectOfType on
        /// first access.
        /// </summary>
        private WallConfig WallConfig => _wallConfig ?? (_wallConfig = GetComponent<WallConfig>());
        private Welvalin.Arkanoid.Level Level => _level ?? (_level = FindObjectOfType<Welvalin.Arkanoid.Level>());

        /// <summary>
        /// Maps each named category to its name; None and any other value give an empty string.
        /// StringToCategory reverses this and returns None for unknown names.
        /// </summary>
        public static string CategoryToString(ProtectiveWallCategory category)
        {
            switch (category)
            {
                case ProtectiveWallCategory.Blue:
                    return "Blue";
                case ProtectiveWallCategory.DarkBlue:
                    return "DarkBlue";
                case ProtectiveWallCategory.DarkPurple:
                    return "DarkPurple";
                case ProtectiveWallCategory.Purple:
                    return "Purple";
                default:
                    return string.Empty;
            }
        }

        public static ProtectiveWallCategory StringToCategory(string name)
        {
            switch (name)
            {
                case "Blue":
                    return ProtectiveWallCategory.Blue;
                case "DarkBlue":
                    return ProtectiveWallCategory.DarkBlue;
                case "DarkPurple":
                    return ProtectiveWallCategory.DarkPurple;
                case "Purple":
                    return ProtectiveWallCategory.Purple;
                default:
                    return ProtectiveWallCategory.None;
            }
        }

        public void PlayAppearanceAnimation()
        {
            _animator.SetTrigger(AppearanceTrigger);
        }

        private void Start()
        {
            Level.OnBrickDestroyed += CurrentLevel_OnBrickDestroyed;
        }

        private void OnDisable()
        {
            Level.OnBrickDestroyed -= CurrentLevel_OnBrickDestroyed;
        }

        private void CurrentLevel_OnBrickDestroyed(Brick brick)
        {
            // The destroyed brick's category only gates the check; whether the wall hides depends
            // on the wall's own WallConfig category.
            if (brick.BrickConfig.ProtectiveWallCategory == ProtectiveWallCategory.None ||
                Level.HasProtectiveWallBrick(WallConfig.ProtectiveWallCategory))
            {
                return;
            }

            WallSection[] wallSections = transform.GetComponentsInChildren<WallSection>();
            foreach (var wall in wallSections)
            {
                // Colliders go off at once, so the wall stops colliding while the hide animation
                // plays.
                wall.DisableColliders();
            }

            // Resetting the appearance trigger stops a pending appearance from firing after the
            // hide.
            _animator.ResetTrigger(AppearanceTrigger);
            _animator.SetTrigger(HideTrigger);
            StartCoroutine(DefferedDestroy(1, gameObject));

            Level.OnBrickDestroyed -= CurrentLevel_OnBrickDestroyed;
        }

        private static IEnumerator DefferedDestroy(float time, UnityEngine.Object go)
        {
            yield return new WaitForSeconds(time);
            Destroy(go);
        }
    }
}
