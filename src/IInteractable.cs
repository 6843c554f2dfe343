/*
 * What the player can hover with the pointer and take with E: ground items and coins.
 */
public interface IInteractable
{
    void Hover(PlayerInteraction player);
    void UnHover(PlayerInteraction player);
    void Interact(PlayerInteraction player);
}
