/// <summary>
/// A station told when the player walks away from it.
/// </summary>
public interface IInteractCancable
{
    void OnCancleInteraction();
}
