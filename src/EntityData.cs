/*
 * Serializable placement data for one level entity: position, yaw, height offset, scale and skin.
 */
using System;
using UnityEngine;

[Serializable]
public class EntityData
{
    public Vector3Ser pos;
    public float rotation;
    public float offsetY;
    public Vector3 offsetPos { get { return new Vector3(0, offsetY, 0); } }
    public float scale = 1;
    public int skin;
    public string skinName;
}
