/*
 * Names the three states a listener entry can be in: active, conditional or off.
 */
namespace polymorphic
{
    public enum EventListenerEntryState
    {
        Active, Conditional, Off
    }
}
