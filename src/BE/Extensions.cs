using UnityEngine;

namespace BE
{
    public static class Extensions
    {
        /// <summary>
        /// Returns a copy of the Vector3 with the given X, Y and Z values replaced.
        /// </summary>
        public static Vector3 With(this Vector3 vector, float? x = null, float? y = null, float? z = null)
        {
            // A null argument keeps the existing component; for example With(y: 2) on (1,5,3)
            // gives (1,2,3).
            vector.x = x ?? vector.x;
            vector.y = y ?? vector.y;
            vector.z = z ?? vector.z;

            return vector;
        }

        /// <summary>
        /// Same rule as the Vector3 overload, for two components.
        /// </summary>
        public static Vector2 With(this Vector2 vector, float? x = null, float? y = null)
        {
            vector.x = x ?? vector.x;
            vector.y = y ?? vector.y;

            return vector;
        }
    }
}
