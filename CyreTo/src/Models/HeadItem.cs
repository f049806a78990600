/*
 * Declares HeadItem, a model class that has no members.
 */
namespace CyreTo.Models
{
    public class HeadItem
    {
    }
}
