/*
 * Declares an empty File class with no members in LegacySystem.IO.
 */
namespace LegacySystem.IO
{
    public class File
    {
    }
}
