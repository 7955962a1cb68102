using System;
using UnityEngine;

namespace Welvalin.UI.Share
{
    [Serializable]
    public class EpisodeImage
    {
        public int Id;
        public GameObject GameObject;
    }
}
