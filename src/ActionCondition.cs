/*
 * Names the conditions an action check can use, from simple raise checks to comparisons.
 */
namespace polymorphic
{
    public enum ActionCondition
    {
        None, Raised, NotRaised, IsEqual, IsNotEqual, LessThan, MoreThan
    }
}
