/*
 * Names the categories a game event can belong to, from Generic through UI.
 */
namespace polymorphic
{
    public enum GameEventType
    {
        Generic, Ability, GameState, Interaction, LevelLoad, Occlusion, Puzzle, Spatial, Teleport, UI
    }
}
