/*
 * Names four clip kinds, labelled A, B, X and Y.
 */
namespace polymorphic
{
    public enum ClipType
    {
        A, B, X, Y
    }
}
