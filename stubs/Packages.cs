// Small working replacements for two asset-store packages that no registry serves: Lean
// Localization (the current language) and PicoGames QuickRopes (a spline and the rope of
// jointed links generated along it). Written here from the game's calls, not the packages' code.
using System.Linq;
using UnityEngine;

namespace Lean.Localization
{
    public class LeanLocalization
    {
        public static string CurrentLanguage;
    }
}

namespace PicoGames.Utilities
{
    /// <summary>A Bezier spline of world points: every third point is a control point, handles between.</summary>
    public class Spline : MonoBehaviour
    {
        public Vector3[] Points = new Vector3[0];

        public int ControlCount { get { return (Points.Length - 1) / 3; } }

        /// <summary>Two segments, hanging straight down from the object.</summary>
        public void Reset()
        {
            Points = Enumerable.Range(0, 7).Select(i => transform.position + Vector3.down * (i / 3f)).ToArray();
        }

        public void SetPoint(int index, Vector3 position)
        {
            Points[index] = position;
        }

        internal Vector3 Evaluate(float t)
        {
            int segments = ControlCount;
            int s = Mathf.FloorToInt(Mathf.Clamp01(t) * segments);
            if (s >= segments) s = segments - 1;
            float u = Mathf.Clamp01(t) * segments - s;
            float v = 1f - u;
            return Points[3 * s] * (v * v * v) + Points[3 * s + 1] * (3f * v * v * u) + Points[3 * s + 2] * (3f * v * u * u) + Points[3 * s + 3] * (u * u * u);
        }
    }
}

namespace PicoGames.QuickRopes
{
    using PicoGames.Utilities;

    public class QuickRope : MonoBehaviour
    {
        public float linkSpacing = 0.5f;

        /// <summary>
        /// Makes the links "Link_[i]" along the spline, Link_[0] at its end and the highest index at
        /// its start, each with a Rigidbody, and each but Link_[0] jointed to the link before it.
        /// </summary>
        public void Generate()
        {
            Spline spline = GetComponent<Spline>();
            float length = 0f;
            for (int i = 1; i < spline.Points.Length; i++) length += Vector3.Distance(spline.Points[i - 1], spline.Points[i]);
            int count = Mathf.Max(2, Mathf.RoundToInt(length / linkSpacing) + 1);
            Rigidbody previous = null;
            for (int i = 0; i < count; i++)
            {
                GameObject link = new GameObject("Link_[" + i + "]");
                link.transform.SetParent(transform, false);
                link.transform.position = spline.Evaluate(1f - i / (float)(count - 1));
                Rigidbody body = link.AddComponent<Rigidbody>();
                if (previous != null) link.AddComponent<CharacterJoint>().connectedBody = previous;
                previous = body;
            }
            GetComponent<RopeRenderer>().joints = count - 1;
        }
    }

    public class RopeRenderer : MonoBehaviour
    {
        internal int joints;

        /// <summary>True once a link's joint is gone.</summary>
        public bool isBroken { get { return joints > 0 && GetComponentsInChildren<CharacterJoint>().Length < joints; } }
    }
}
