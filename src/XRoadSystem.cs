using UnityEngine;

/// <summary>
/// The track: a closed loop of path nodes. The race runs by index + 1 on a clockwise road and by
/// index - 1 on an anticlockwise one; the path between nodes is straight.
/// </summary>
public class XRoadSystem : MonoBehaviour
{
    public static XRoadSystem instance;
    public Transform[] pathNodes;
    public bool antiClockwise;

    void Awake()
    {
        instance = this;
    }

    int step(int idx, int delta)
    {
        return (idx + delta + pathNodes.Length) % pathNodes.Length;
    }

    public int GetNextIndex(int idx)
    {
        return step(idx, antiClockwise ? -1 : 1);
    }

    public int GetPrevIndex(int idx)
    {
        return step(idx, antiClockwise ? 1 : -1);
    }

    /// <summary>
    /// The nearest node, passing over nodes more than maxHeightDiff above or below pos (another
    /// level of the track) while any other is found.
    /// </summary>
    public int GetNearestPathNode(Vector3 pos, float maxHeightDiff)
    {
        int best = 0;
        float bestDis = float.MaxValue;
        for (int i = 0; i < pathNodes.Length; i++)
        {
            Vector3 d = pathNodes[i].position - pos;
            float dis = d.sqrMagnitude + (Mathf.Abs(d.y) > maxHeightDiff ? 1e8f : 0);
            if (dis < bestDis)
            {
                best = i;
                bestDis = dis;
            }
        }
        return best;
    }

    /// <summary>
    /// Where pos lies along the path: the index of the nearest segment's first node plus the
    /// fraction of that segment.
    /// </summary>
    public float getPassedTimeOnSpline(Vector3 pos)
    {
        float best = 0, bestDis = float.MaxValue;
        for (int i = 0; i < pathNodes.Length; i++)
        {
            Vector3 a = pathNodes[i].position, ab = pathNodes[step(i, 1)].position - a;
            float f = Mathf.Clamp01(Vector3.Dot(pos - a, ab) / Mathf.Max(ab.sqrMagnitude, 1e-6f));
            float dis = (a + ab * f - pos).sqrMagnitude;
            if (dis < bestDis)
            {
                bestDis = dis;
                best = i + f;
            }
        }
        return best;
    }

    /// <summary>
    /// The rotation along the path at that time, facing the race direction.
    /// </summary>
    public Quaternion getRotationOnSpline(float t)
    {
        int i = (int)t % pathNodes.Length;
        Vector3 dir = pathNodes[step(i, 1)].position - pathNodes[i].position;
        return Quaternion.LookRotation(antiClockwise ? -dir : dir);
    }
}
