/// <summary>
/// A station the player uses through InteractionManager's button.
/// </summary>
public interface IInteractable
{
    void OnInteract();
    bool CanInteract();
}
