/// <summary>
/// What a lump of same-coloured pixels in a level image stands for; unknow means no lump.
/// </summary>
public enum LumpType
{
    unknow,
    rescuer,
    sufferer,
    helicopter,
    rock,
    diamond,
    coin,
    goal,
    trap,
    pos,
}
