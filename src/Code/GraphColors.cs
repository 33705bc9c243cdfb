/*
 * Holds a fixed palette of 18 colours shared by all callers and hands them out by index, wrapping
 * around once the index passes the last entry.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ExcelAddIn1.Code
{
    public class GraphColors
    {
        private static List<Color> Colors = new List<Color>()
        {
             Color.FromArgb(60, 127, 210),
             Color.FromArgb(139, 156, 233),
             Color.FromArgb(139, 116, 235),
             Color.FromArgb(145, 82, 204),
             Color.FromArgb(185, 98, 205),
             Color.FromArgb(205, 54, 133),
             Color.FromArgb(232, 46, 36),
             Color.FromArgb(236, 120, 41),
             Color.FromArgb(241, 176, 49),
             Color.FromArgb(252, 235, 59),
             Color.FromArgb(217, 239, 59),
             Color.FromArgb(121, 210, 57),
             Color.FromArgb(82, 167, 56),
             Color.FromArgb(102, 200, 121),
             Color.FromArgb(105, 211, 174),
             Color.FromArgb(149, 129, 221),
             Color.FromArgb(120, 181, 211),
             Color.FromArgb(168, 217, 253)
        };

        public static int TotalCount { get { return Colors.Count; } }

        public static Color GetColorByIndex(int i)
        {
            // The modulo wraps indexes: with 18 colours, i = 20 gives entry 2; a negative i leaves
            // a negative remainder and the list indexer throws ArgumentOutOfRangeException.
            return Colors[i % TotalCount];
        }
    }
}
