// Stand-in for iTween (outside code, not here): MoveUpdate eases an object toward a position.
using UnityEngine;

public class iTween
{
    /// <summary>Called once a frame: closes most of the gap within about `time` seconds.</summary>
    public static void MoveUpdate(GameObject target, Vector3 position, float time)
    {
        var t = target.transform;
        t.position = Vector3.Lerp(t.position, position, time <= 0f ? 1f : Time.deltaTime * 4f / time);
    }
}
