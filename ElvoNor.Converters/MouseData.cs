/*
 * Holds a pointer position as a pair of double coordinates.
 */
namespace ElvoNor.Converters
{
    public class MouseData
    {
        public double PosX { get; set; }
        public double PosY { get; set; }
    }
}
