using System;

/// <summary>
/// What a cave or raft can lead a beast to; combined with |= and read with HasFlag.
/// </summary>
[Flags]
public enum PortalFind
{
    none = 0,
    rescuer = 1,
    sufferer = 2,
    meat = 4,
    hunter = 8,
    smoke = 16,
    beast = 32,
}
