/*
 * Serializable lump record with color, type, position and integer X/Y bounds, which start
 * inverted.
 */
using UnityEngine;
using System;

[Serializable]
public class Lump
{
    public Color32Ser color;
    public LumpType type;

    public Vector3Ser pos;

    public int minX = int.MaxValue;
    public int maxX = int.MinValue;
    public int minY = int.MaxValue;
    public int maxY = int.MinValue;
}
