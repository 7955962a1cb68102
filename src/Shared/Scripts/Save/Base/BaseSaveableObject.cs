/*
 * Empty abstract MonoBehaviour base for saveable components such as BrickConfig.
 */
using System;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.Base
{
    [Serializable]
    public abstract class BaseSaveableObject : MonoBehaviour
    {
    }
}
