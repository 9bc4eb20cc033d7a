/*
 * Declares an empty utility class with no members or behavior.
 */
namespace ClsUtils
{
    public class Utils
    {
    }
}
