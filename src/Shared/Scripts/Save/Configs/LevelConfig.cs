/*
 * Rebuilds a level scene from LevelData and writes the scene back out as JSON. LoadScene stores
 * the data through Init, then instantiates level objects and bricks under Root/Bricks and walls
 * with their sections under Root/Walls. Once everything is placed, it passes the decoration type
 * to the DecorationManager. SaveSceneToJson walks the same two roots and turns each config
 * component back into its data class. When children are hidden, each level object and non-king
 * brick gets two inactive guideline cubes, which ShowGuidelines and HideGuidelines switch on and
 * off by name.
 */
using Welvalin.Bricks;
using Welvalin.Bricks.King;
using Welvalin.Bricks.LevelObjects;
using Welvalin.Shared.Scripts.Save.JsonStructures.Level;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.Configs
{
    [Serializable]
    public class LevelConfig : MonoBehaviour
    {
        public Level.Scenes.Scripts.Enums.DecorationType DecorationType;

        public BrickData[] Bricks;
        public LevelObjectData[] LevelObjects;
        public WallData[] Walls;

        /// <summary>
        /// Assigns array references, so these fields and the LevelData passed to LoadScene share
        /// the same arrays; a change to an element through either one is seen by both.
        /// </summary>
        void Init(LevelData levelData)
        {
            DecorationType = levelData.DecorationType;
            Bricks = levelData.Bricks;
            LevelObjects = levelData.LevelObjects;
            Walls = levelData.Walls;
        }

        public string SaveSceneToJson()
        {
            JSONObject jsonBricks = new JSONObject(JSONObject.Type.ARRAY);
            // GetComponentsInChildren skips inactive objects by default and also includes a
            // component on the root itself; GameObject.Find only finds an active Root/Bricks, so
            // without it this line ends in a null reference.
            var bricks = GameObject.Find("Root/Bricks").GetComponentsInChildren<BrickConfig>();
            foreach (BrickConfig brickConfig in bricks)
            {
                BrickData data = new BrickData(brickConfig);
                var brickJson = data.ToJson();
                jsonBricks.Add(brickJson);
            }

            JSONObject jsonLevelObjects = new JSONObject(JSONObject.Type.ARRAY);
            // Level objects are searched under Root/Bricks too, because LoadScene parents them
            // there alongside the bricks.
            var levelObjects = GameObject.Find("Root/Bricks").GetComponentsInChildren<LevelObjectConfig>();
            foreach (LevelObjectConfig levelObjectConfig in levelObjects)
            {
                LevelObjectData data = new LevelObjectData(levelObjectConfig);
                var levelObjectJson = data.ToJson();
                jsonLevelObjects.Add(levelObjectJson);
            }

            JSONObject jsonWalls = new JSONObject(JSONObject.Type.ARRAY);
            var walls = GameObject.Find("Root/Walls").GetComponentsInChildren<WallConfig>();
            foreach (WallConfig wallConfig in walls)
            {
                WallData wallData = new WallData(wallConfig);
                var wallJson = wallData.ToJson();
                jsonWalls.Add(wallJson);
            }

            // The result holds only the three arrays, under the field names Bricks, LevelObjects
            // and Walls.
            var result = new JSONObject(JSONObject.Type.OBJECT);
            result.AddField("Bricks", jsonBricks);
            result.AddField("LevelObjects", jsonLevelObjects);
            result.AddField("Walls", jsonWalls);

            return result.ToString();
        }

        /// <summary>
        /// Awake passes false for hideChildren, so a level loaded from Awake gets neither hidden
        /// children nor guidelines.
        /// </summary>
        public void LoadScene(LevelData levelData, bool hideChildren = true)
        {
            // Init must run first, because the loops below read the fields it sets rather than
            // levelData itself.
            Init(levelData);

            GameObject bricksGround = GameObject.Find("Root/Bricks").gameObject;
            GameObject wallGround = GameObject.Find("Root/Walls").gameObject;
            // Both this PrefabFactory and the DecorationManager found at the end must be present
            // and active in the scene, as must the two roots above.
            PrefabFactory prefabFactory = FindObjectOfType<PrefabFactory>();
            Vector3 zeroVector = Vector3.zero;
            Vector3 unitScale = Vector3.one;

            foreach (LevelObjectData levelObjectData in LevelObjects)
            {
                LevelObjectConfig instance = prefabFactory.InstantiateLevelObject(levelObjectData.Tag);
                instance.transform.parent = bricksGround.transform;
                instance.transform.localPosition = levelObjectData.Position;
                instance.transform.localEulerAngles = levelObjectData.Rotation;
                // Position and rotation are set before Populate, and the instance is activated
                // only once it has been populated.
                instance.Populate(levelObjectData);
                instance.gameObject.SetActive(true);

                if (hideChildren)
                {
                    foreach (Transform child in instance.transform)
                        child.hideFlags = HideFlags.HideInHierarchy;

                    AddHorizontalGuidelineToGameObject(instance.gameObject);
                    AddVerticalGuidelineToGameObject(instance.gameObject);
                }
            }

            foreach (BrickData brickData in Bricks)
            {
                BrickConfig instance = prefabFactory.InstantiateBrick(brickData.Tag);
                instance.transform.parent = bricksGround.transform;
                instance.transform.localPosition = brickData.Position;
                instance.IsHiddenBrick = brickData.IsHiddenBrick;
                instance.Populate(brickData);
                instance.gameObject.SetActive(true);

                // Each path point becomes an empty child named Waypoints at that local position,
                // so a path with four points adds four children.
                if (brickData.Tag == "SimpletonBrickUnit4")
                {
                    foreach (Vector3 wayPoint in brickData.Path.Points)
                    {
                        var go = new GameObject("Waypoints");
                        go.transform.parent = instance.transform;
                        go.transform.localPosition = wayPoint;
                    }
                }
                // The fog and recovery skills are given the same Areas array, so they share one
                // reference.
                if (brickData.Tag == "KingBrick")
                {
                    var kingBrick = instance.GetComponent<KingBrick>();
                    kingBrick.Config.KingStates = brickData.KingStates;
                    kingBrick.LeftPosition = brickData.LeftPosition;
                    kingBrick.RightPosition = brickData.RightPosition;
                    kingBrick.KingJumpBehaviour.Paths = brickData.Paths;
                    kingBrick.FogSkill.Areas = brickData.Areas;
                    kingBrick.BricksRecoverySkill.Areas = brickData.Areas;
                }

                // King bricks keep visible children and get no guidelines, even when hideChildren
                // is true.
                if (hideChildren && brickData.Tag != "KingBrick")
                {
                    foreach (Transform child in instance.transform)
                        child.hideFlags = HideFlags.HideInHierarchy;

                    AddHorizontalGuidelineToGameObject(instance.gameObject);
                    AddVerticalGuidelineToGameObject(instance.gameObject);
                }
            }

            foreach (WallData wallData in Walls)
            {
                // The wall prefab is loaded again for every WallData entry, and each wall then
                // starts at the identity local transform under Root/Walls.
                GameObject newWallGround = Instantiate(Resources.Load("Level/Bricks/Prefabs/Walls/ProtectiveWall") as GameObject);

                if (newWallGround == null)
                {
                    Debug.Log("!!!! ProtectiveWall not instantiated");
                    continue;
                }

                newWallGround.transform.parent = wallGround.transform;
                newWallGround.transform.localPosition = zeroVector;
                newWallGround.transform.localEulerAngles = zeroVector;
                newWallGround.transform.localScale = unitScale;

                if (hideChildren)
                {
                    // Hides only the ProtectiveWall component in the Inspector, not the wall
                    // object itself.
                    newWallGround.GetComponent<ProtectiveWall>().hideFlags = HideFlags.HideInInspector;
                }

                foreach (SectionData sectionData in wallData.Sections)
                {
                    GameObject sectionPrefab = Resources.Load("Level/Bricks/Prefabs/Walls/" + sectionData.Tag) as GameObject;
                    // A section tag with no matching prefab under Walls is logged and skipped, and
                    // the rest of the wall is still built.
                    GameObject newSection = sectionPrefab == null ? null : Instantiate(sectionPrefab);

                    if (newSection == null)
                    {
                        Debug.Log("!!!! newSection not instantiated: " + sectionData.Tag);
                        continue;
                    }
                    newSection.transform.parent = newWallGround.transform;
                    newSection.transform.localPosition = sectionData.Position;

                    if (hideChildren)
                    {
                        foreach (Transform child in newSection.transform)
                            child.hideFlags = HideFlags.HideInHierarchy;
                    }
                }

                // Populate runs only after all sections are parented, and the wall is activated
                // last.
                newWallGround.GetComponent<WallConfig>().Populate(wallData);
                newWallGround.gameObject.SetActive(true);
            }

            DecorationManager dManager = FindObjectOfType<DecorationManager>();
            // The decoration is applied after every object has been placed, using the type that
            // Init copied.
            dManager.Init(DecorationType);
        }

        private void Awake()
        {
            // Loads only when the empty scene is the current one; otherwise the scene is left as
            // it is.
            if (!Game.SceneManager.IsEmptySceneLoaded()) return;
            LevelData levelData = Welvalin.Shared.Scripts.Save.Controllers.LevelSettingsController.Load(Game.SceneManager.CurrentLevelId);
            LoadScene(levelData, false);
        }

        public static void AddHorizontalGuidelineToGameObject(GameObject go)
        {
            // A cube primitive used as a thin line: a scale of 0.1 by 0.1 by 30 gives a bar 30
            // units long on its local z axis, and turning it 90 degrees about y lays it along the
            // world x axis.
            GameObject line = GameObject.CreatePrimitive(PrimitiveType.Cube);
            // DestroyImmediate removes the collider at once rather than at the end of the frame,
            // so the line never takes part in physics or raycasts.
            DestroyImmediate(line.GetComponent<Collider>());
            line.name = "HorizontalGuideline";
            line.transform.localScale = new Vector3(0.1f, 0.1f, 30);
            line.transform.localEulerAngles = new Vector3(0, 90, 0);
            line.hideFlags = HideFlags.HideInHierarchy;
            // Setting the parent after scaling keeps the world scale and rotation; under a parent
            // scaled 2, the local scale becomes 0.05, 0.05, 15 and the line stays 30 units long.
            line.transform.parent = go.transform;
            line.transform.localPosition = Vector3.zero;

            // The line is created inactive; ShowGuidelines turns it on.
            line.gameObject.SetActive(false);
        }

        public static void AddVerticalGuidelineToGameObject(GameObject go)
        {
            GameObject line = GameObject.CreatePrimitive(PrimitiveType.Cube);
            DestroyImmediate(line.GetComponent<Collider>());
            line.name = "VerticalGuideline";
            line.transform.localScale = new Vector3(0.1f, 0.1f, 30);
            // With no rotation, this bar runs along the world z axis, at right angles to the
            // horizontal one.
            line.transform.localEulerAngles = new Vector3(0, 0, 0);
            line.hideFlags = HideFlags.HideInHierarchy;
            line.transform.parent = go.transform;
            line.transform.localPosition = Vector3.zero;

            line.gameObject.SetActive(false);
        }

        public void HideGuidelines()
        {
            // FindObjectsOfType returns only active objects, which are exactly the guidelines that
            // need to be switched off.
            IEnumerable<GameObject> guidelines = FindObjectsOfType<GameObject>().Where(obj => obj.name == "HorizontalGuideline" || obj.name == "VerticalGuideline");

            foreach (GameObject go in guidelines)
            {
                go.SetActive(false);
            }
        }

        public void ShowGuidelines()
        {
            // FindObjectsOfTypeAll is needed here because hidden guidelines are inactive, and
            // FindObjectsOfType would not return them; matching is by name alone, so any object
            // with one of these names is switched on.
            IEnumerable<GameObject> guidelines = Resources.FindObjectsOfTypeAll<GameObject>().Where(obj => obj.name == "HorizontalGuideline" || obj.name == "VerticalGuideline");

            foreach (GameObject go in guidelines)
            {
                go.SetActive(true);
            }
        }
    }
}
