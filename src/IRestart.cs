/// <summary>
/// Implemented by components that put themselves back to their start state when a level
/// (re)starts; RestartManager calls it on the first one found on each active GameObject.
/// </summary>
public interface IRestart
{
    void Restart();
}
