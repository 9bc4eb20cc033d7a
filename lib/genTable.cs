/*
 * Declares an empty class named genTable with no members or behavior.
 */
namespace ClsGenTable
{
    public class genTable
    {
    }
}
