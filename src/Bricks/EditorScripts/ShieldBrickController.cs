/*
 * Edit-mode helper that keeps each shield brick's Orientation matched to the ShieldOrientation in
 * its config. On each editor Update outside play mode, it collects the Brick from every object
 * tagged ShieldBrick. It then compares each brick's configured orientation with the entry stored
 * under its instance id, or finds none. Either way the brick goes to RedrawOrientation, which
 * copies the configured value onto the ShieldBrick.
 */
using System.Collections.Generic;
using Welvalin.Bricks.EditorScripts;
using UnityEngine;

namespace Welvalin.Bricks.EditorScripts
{
    [ExecuteInEditMode]
    public class ShieldBrickController : MonoBehaviour
    {
        private readonly List<Brick> _shieldBricks = new List<Brick>();
        private readonly Dictionary<int, ShieldOrientation> _currentOrientations = new Dictionary<int, ShieldOrientation>();

        private void Update()
        {
            // ExecuteInEditMode also lets Update run in play mode, so this guard limits the work
            // to editing.
            if (!Application.isEditor || Application.isPlaying)
            {
                return;
            }
            Refresh();
            foreach (var shieldBrick in _shieldBricks)
            {
                if (_currentOrientations.ContainsKey(shieldBrick.GetInstanceID()))
                {
                    if (shieldBrick.BrickConfig.ShieldOrientation != _currentOrientations[shieldBrick.GetInstanceID()])
                    {
                        RedrawOrientation(shieldBrick);
                    }
                }
                else
                {
                    RedrawOrientation(shieldBrick);
                }
            }
        }

        private void Refresh()
        {
            _shieldBricks.RemoveAll(item => true);
            var allBricks = GameObject.FindGameObjectsWithTag("ShieldBrick");
            foreach (var brick in allBricks)
            {
                // GetComponent gives null for a tagged object without a Brick, and reading its
                // config in Update would then throw.
                _shieldBricks.Add(brick.GetComponent<Brick>());
            }
        }

        private static void RedrawOrientation(Brick brick)
        {
            // Every object tagged ShieldBrick must carry a ShieldBrick component, or this cast
            // throws.
            var shieldBrick = ((ShieldBrick) brick);
            shieldBrick.Orientation = brick.BrickConfig.ShieldOrientation;
        }
    }
}
