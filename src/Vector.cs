/*
 * Serializable structs that mirror Unity's Vector2, Vector3 and Color32 for use in level data.
 * Implicit conversions in both directions let code assign either the Unity type or the
 * serializable type freely.
 */
using System;
using UnityEngine;

[Serializable]
public struct Vector2Ser
{
    public float x;
    public float y;

    public Vector2Ser(float x, float y)
    {
        this.x = x;
        this.y = y;
    }


    /// <summary>
    /// Gives the same result as the implicit conversion to Vector2.
    /// </summary>
    public Vector2 v
    {
        get
        {
            return new Vector2(x, y);
        }
    }

    public static implicit operator Vector2Ser(Vector2 v)
    {
        return new Vector2Ser(v.x, v.y);
    }

    public static implicit operator Vector2(Vector2Ser v)
    {
        return new Vector2(v.x, v.y);
    }

    /// <summary>
    /// The z component is dropped, so (1,2,3) becomes (1,2).
    /// </summary>
    public static implicit operator Vector2Ser(Vector3 v)
    {
        return new Vector2Ser(v.x, v.y);
    }

    public static implicit operator Vector3(Vector2Ser v)
    {
        // Converting to Vector3 sets z to 0.
        return new Vector3(v.x, v.y);
    }
}

[Serializable]
public struct Vector3Ser
{
    public float x;
    public float y;
    public float z;

    public Vector3Ser(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static implicit operator Vector3Ser(Vector3 v)
    {
        return new Vector3Ser(v.x, v.y, v.z);
    }

    public static implicit operator Vector3(Vector3Ser v)
    {
        return new Vector3(v.x, v.y, v.z);
    }

    /// <summary>
    /// A Vector2 becomes (x, y, 0).
    /// </summary>
    public static implicit operator Vector3Ser(Vector2 v)
    {
        return new Vector3Ser(v.x, v.y, 0);
    }

    /// <summary>
    /// Converting to Vector2 drops z.
    /// </summary>
    public static implicit operator Vector2(Vector3Ser v)
    {
        return new Vector2(v.x, v.y);
    }
}

[Serializable]
public struct Color32Ser
{
    /// <summary>
    /// The 0-255 byte channels copy straight across in both directions, with no float rounding.
    /// </summary>
    public byte r;
    public byte g;
    public byte b;
    public byte a;

    public Color32Ser(byte r, byte g, byte b, byte a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public static implicit operator Color32Ser(Color32 v)
    {
        return new Color32Ser(v.r, v.g, v.b, v.a);
    }

    public static implicit operator Color32(Color32Ser v)
    {
        return new Color32(v.r, v.g, v.b, v.a);
    }
}
