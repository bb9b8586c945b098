/*
 * Flat circular region whose radius is half the object's world X scale; it tests points against
 * the circle and draws its outline at ground height.
 */
using UnityEngine;

public class SteamShape : MonoBehaviour
{
    public float radius
    {
        get
        {
            return transform.lossyScale.x * 0.5f;
        }
    }

    void OnRenderObject()
    {
        Vector3 p = transform.position;
        p.y = 0f;
        MyGizmos.DrawCircle(p, radius, Color.blue);
    }

    public bool IsInArea(Vector3 pos)
    {
        float R2 = radius * radius;
        pos.y = transform.position.y;
        return (pos - transform.position).sqrMagnitude < R2;
    }
}
