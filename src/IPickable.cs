/// <summary>
/// A tool the player picks up through PickManager.
/// </summary>
public interface IPickable
{
    void Pick();
}
