/// <summary>
/// The two skin tracks: the rescuer team's look and the helicopter's.
/// </summary>
public enum SkinType
{
    Rescuer,
    Heli,
}
