/*
 * Names the four ways a load can start: startup, new game, saved game or live.
 */
namespace polymorphic
{
    public enum LoadType
    {
        Startup, NewGame, SavedGame, Live
    }
}
