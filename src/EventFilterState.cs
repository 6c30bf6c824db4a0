/*
 * Names the three filter states: no filter, is from, and is not from.
 */
namespace polymorphic
{
    public enum EventFilterState
    {
        None, IsFrom, IsNotFrom
    }
}
