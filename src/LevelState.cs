/// <summary>
/// The phases of a round: the opening pan, the way to the sufferer, the pick-up, the way back and
/// the helicopter leaving.
/// </summary>
public enum LevelState
{
    none,
    opening,
    rescue,
    pick,
    back,
    leave,
}
