/*
 * Declares an internal class with no members, so it defines no conversion.
 */
namespace ElvoNor.Converters
{
    class ColorToBrushConverter
    {
    }
}
