using UnityEngine;

namespace XUtils
{
    public static class Tools
    {
        /// <summary>
        /// Equal within 0.01, for values that are eased toward a target and may never hit it exactly.
        /// </summary>
        public static bool FloatEqual(float a, float b)
        {
            return Mathf.Abs(a - b) < 0.01f;
        }

        /// <summary>
        /// True when both values have the same sign; zero counts as positive.
        /// </summary>
        public static bool FloatFlagEqual(float a, float b)
        {
            return (a >= 0) == (b >= 0);
        }

        public static GameObject Instantiate(GameObject prefab, Transform parent, Vector3 localPos)
        {
            GameObject go = Object.Instantiate(prefab);
            go.transform.parent = parent;
            go.transform.localPosition = localPos;
            return go;
        }
    }
}
