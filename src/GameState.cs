/*
 * Names the game states, such as menu, player control, loading and cinema.
 */
namespace polymorphic
{
    public enum GameState
    {
        Console, EventPad, Inventory, Loading, Menu, Player, ViewableObject, SpellWheel, Cinema
    }
}
