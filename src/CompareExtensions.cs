using UnityEngine;

namespace Welvalin
{
    public static class CompareExtensions
    {
        public static bool Compare(this Vector3 vector, Vector3 other, int accuracy)
        {
            return IsEqual(vector.x, other.x, accuracy) && IsEqual(vector.y, other.y, accuracy) &&
                   IsEqual(vector.z, other.z, accuracy);
        }

        public static bool Compare(this Quaternion quaternion, Quaternion other, int accuracy)
        {
            return IsEqual(quaternion.x, other.x, accuracy) && IsEqual(quaternion.y, other.y, accuracy) &&
                   IsEqual(quaternion.z, other.z, accuracy) && IsEqual(quaternion.w, other.w, accuracy);
        }

        private static bool IsEqual(float a, float b, int accuracy)
        {
            return Mathf.RoundToInt(a * accuracy) == Mathf.RoundToInt(b * accuracy);
        }
    }
}
