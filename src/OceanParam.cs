using System;

/// <summary>
/// Which water the ocean group shows: 0 tiled ocean, 1 cartoon ocean, 2 low-poly water.
/// </summary>
[Serializable]
public class OceanParam
{
    public int type;
}
