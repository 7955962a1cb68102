using UnityEngine;

namespace Welvalin.Shared.Scripts.Helpers
{
    public static class ArkanoidMath
    {
        public static Vector2 LineIntersectionPoint(Vector2 lineAStart, Vector2 lineAEnd, Vector2 lineBStart, Vector2 lineBEnd)
        {
            var directionA = lineAEnd - lineAStart;
            var directionB = lineBEnd - lineBStart;
            var denominator = directionA.x * directionB.y - directionA.y * directionB.x;
            if (Mathf.Approximately(denominator, 0f))
            {
                return lineAStart;
            }

            var startsOffset = lineBStart - lineAStart;
            var t = (startsOffset.x * directionB.y - startsOffset.y * directionB.x) / denominator;
            return lineAStart + directionA * t;
        }
    }
}
