using System.Globalization;
using Xamarin.Forms;
namespace Net.Cysavo.SpaManager.Mobile.App.Services
{
    public class ColorService
    {
        /// <summary>
        /// Expects a "#RRGGBB" string: the first character is skipped and two hex digits are read
        /// at offsets 1, 3 and 5, so anything after the sixth digit is ignored. The result is
        /// always fully opaque.
        /// </summary>
        public static Color GetColorFromHex(string hexCode)
        {
            byte red = byte.Parse(hexCode.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
            byte green = byte.Parse(hexCode.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
            byte blue = byte.Parse(hexCode.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);

            return Color.FromRgb(red, green, blue);
        }

        /// <summary>
        /// Built once when the class is first used, by parsing the 20 hex strings below through
        /// GetColorFromHex.
        /// </summary>
        private static readonly Color[] ColorPalette = new Color[]
        {
            GetColorFromHex("#D1CEC5"),
            GetColorFromHex("#D6CFC9"),
            GetColorFromHex("#C2C290"),
            GetColorFromHex("#EDB579"),
            GetColorFromHex("#F5B3B4"),
            GetColorFromHex("#B2E3E8"),
            GetColorFromHex("#E3CCA1"),
            GetColorFromHex("#DBE6AF"),
            GetColorFromHex("#E3D1E2"),
            GetColorFromHex("#EBE3D9"),
            GetColorFromHex("#F7EFD4"),
            GetColorFromHex("#D4C2B2"),
            GetColorFromHex("#CCA772"),
            GetColorFromHex("#D15656"),
            GetColorFromHex("#DBA72E"),
            GetColorFromHex("#CCB8D1"),
            GetColorFromHex("#8F8172"),
            GetColorFromHex("#B58BAB"),
            GetColorFromHex("#A68887"),
            GetColorFromHex("#EB712F")
        };

        public static Color GetColorByIndex(int index)
        {
            // Wraps the index around the palette, so 23 % 20 gives 3. The index must not be
            // negative, because C# % keeps the sign of the left operand, and -1 % 20 stays -1.
            index = index % ColorPalette.Length;
            return ColorPalette[index];
        }
    }
}
