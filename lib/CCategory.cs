/*
 * Declares an empty configuration class with no members or behavior.
 */
namespace BackOfficeClass.Configuration
{
    public class CCategory
    {
    }
}
