// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Colors), written for PrilaRen's callers; not AutoCAD.
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195 }

    public class Color
    {
        Color(ColorMethod method, short index, byte r, byte g, byte b) { ColorMethod = method; ColorIndex = index; Red = r; Green = g; Blue = b; }
        public ColorMethod ColorMethod { get; }
        public short ColorIndex { get; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        public static Color FromColorIndex(ColorMethod method, short index)
        {
            if (index == 256) method = ColorMethod.ByLayer;
            if (index == 0) method = ColorMethod.ByBlock;
            return new Color(method, index, 0, 0, 0);
        }
        public static Color FromRgb(byte red, byte green, byte blue) { return new Color(ColorMethod.ByColor, -1, red, green, blue); }
        public override bool Equals(object obj)
        {
            var c = obj as Color;
            return c != null && c.ColorMethod == ColorMethod && c.ColorIndex == ColorIndex && c.Red == Red && c.Green == Green && c.Blue == Blue;
        }
        public override int GetHashCode() { return ColorIndex ^ (Red << 16) ^ (Green << 8) ^ Blue; }
        public override string ToString() { return ColorMethod == ColorMethod.ByColor ? Red + "," + Green + "," + Blue : ColorIndex.ToString(); }
    }
}
