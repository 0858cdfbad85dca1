/*
 * Supplies a fixed palette of System.Drawing colors as static properties, each parsed from a hex
 * string through FromHex, plus a name-to-color map of that palette built by reflection. Every
 * property is a getter, so each read parses its string again and returns a new value, and
 * AllColors rebuilds its whole dictionary on each access.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;

namespace Cyrinia.Aura.Util
{
    public static class ColorHelper
    {
        /// <summary>
        /// Adds a leading '#' when it is missing, so "FF7DCEA0" and "#FF7DCEA0" reach
        /// ColorConverter in the same form. Any failure, including a null argument, comes out as an
        /// ArgumentException that wraps the original exception.
        /// </summary>
        private static Color FromHex(string hex)
        {
            try
            {
                var converter = new ColorConverter();
                if (!hex.StartsWith("#"))
                {
                    hex = "#" + hex;
                }
                return (Color)converter.ConvertFromString(hex);
            }
            catch (System.Exception ex)
            {
                // The message shows hex after the prefix step, so it can include the '#' that was
                // added.
                throw new System.ArgumentException($"无效的颜色格式: {hex}", nameof(hex), ex);
            }
        }

        // 各种颜色属性
        public static Color GREEN => FromHex("#FF7DCEA0");
        public static Color YELLOW => FromHex("#FFF7DC6F");
        public static Color VIOLET => FromHex("#FF695ddb");
        public static Color ORANGE => FromHex("#FFE59866");
        public static Color SELNOVIA_ORANGE => FromHex("#FFF04E2A");
        public static Color BLUE_GREEN => FromHex("#FF76D7C4");
        public static Color RED => FromHex("#FFEC7063");
        public static Color BLUE => FromHex("#FF4286F4");
        public static Color PINK => FromHex("#FFF06292");
        public static Color DARK_MAGENTA => FromHex("#FFA62B91");// magenta
        public static Color PURPLE => FromHex("#FFBB8FCE");
        public static Color DARK_GRAY => FromHex("#FF474747");
        public static Color LIGHT_GRAY => FromHex("#FFA3A3A3");
        public static Color WHITE => FromHex("#FFFFFFFF");
        public static Color BLACK => FromHex("#FF000000");
        public static Color KHAKI => FromHex("#F0E68C"); // 土黄色
        public static Color CHOCALATE => FromHex("#5C3317");// 巧克力色（深棕色）
        /// <summary>
        /// 获取所有颜色的字典
        /// </summary>
        public static IReadOnlyDictionary<string, Color> AllColors =>
            typeof(ColorHelper)
                .GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(Color))
                .ToDictionary(p => p.Name, p => (Color)p.GetValue(null)!);
    }
}
