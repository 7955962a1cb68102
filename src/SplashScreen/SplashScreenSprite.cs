using System;
using Welvalin.Shared.Scripts.Enums;
using UnityEngine;

namespace Welvalin.SplashScreen
{
    [Serializable]
    public class SplashScreenSprite
    {
        public PublisherType PublisherType;
        public LocalizedSplashScreenSprite[] LocalizedSprites;
        public Sprite DefaultSprite;
    }

    [Serializable]
    public class LocalizedSplashScreenSprite
    {
        public string SystemLanguageCode;
        public Sprite Sprite;
    }
}
