/*
 * Edit-mode helper that keeps wall materials matched to each WallConfig's protective category. On
 * each editor Update outside play mode, it rebuilds the list of WallConfig components under
 * Root/Walls. It redraws any wall whose category differs from the one last recorded for its
 * instance id, or that has no record yet, and records the new category. Redrawing passes the
 * category to every WallView beneath that wall.
 */
using System.Collections.Generic;
using Welvalin.Bricks.BrickView;
using Welvalin.Shared.Scripts.Save.Configs;
using UnityEngine;

namespace Welvalin.Bricks.EditorScripts
{
    [ExecuteInEditMode]
    public class ProtectiveWallController : MonoBehaviour
    {
        private List<WallConfig> _walls = new List<WallConfig>();
        private Dictionary<int, ProtectiveWallCategory> _currentCategory = new Dictionary<int, ProtectiveWallCategory>();

        private void Update()
        {
            // ExecuteInEditMode also lets Update run in play mode, so this guard limits the work
            // to editing.
            if (!Application.isEditor || Application.isPlaying)
            {
                return;
            }
            Refresh();
            foreach (var wall in _walls)
            {
                if (_currentCategory.ContainsKey(wall.GetInstanceID()))
                {
                    if (wall.ProtectiveWallCategory != _currentCategory[wall.GetInstanceID()])
                    {
                        RedrawWall(wall);
                    }
                }
                else
                {
                    RedrawWall(wall);
                }
            }
        }

        private void Refresh()
        {
            _walls.RemoveAll(item => true);
            // Root/Walls has to exist in the scene; otherwise Find returns null and the loop below
            // throws.
            var gameObject = GameObject.Find("Root/Walls");
            foreach (var obj in gameObject.GetComponentsInChildren<WallConfig>())
            {
                _walls.Add(obj);
            }
        }

        private void RedrawWall(WallConfig wall)
        {
            // Recording the category before redrawing means an unchanged wall is skipped on later
            // passes.
            _currentCategory[wall.GetInstanceID()] = wall.ProtectiveWallCategory;
            var wallViews = wall.GetComponentsInChildren<WallView>();

            foreach (var wallView in wallViews)
            {
                wallView.ChangeMaterial(wall.ProtectiveWallCategory);
            }
        }
    }
}
