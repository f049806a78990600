/*
 * Declares an empty Enums class and OperationType, the add-or-remove choice.
 */
namespace CyreTo.Models
{
    public static class Enums
    {
    }

    public enum OperationType
    {
        Add,
        Remove
    }
}
