using System;

namespace RadialMenu.Controls.RadialMenu.Utilities
{
    public static class Trigonometry
    {
        public static void NormalizeAngle(ref double angle)
        {
            // Adds one turn only: -π/2 becomes 3π/2, but angles below -2π stay negative and 2π or
            // more stay unchanged.
            angle = angle < 0 ? angle + 2 * Math.PI : angle;
        }
        public static double NormalizeAngle(double angle)
        {
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }
        public static void NormalizeAngle(ref double start, ref double end)
        {
            NormalizeAngle(ref start);
            NormalizeAngle(ref end);

            // Compare rotation direction
            if (start > end)
            {
                // End ≥ start afterwards: start 3π/2, end π/2 gives end 5π/2.
                end += 2 * Math.PI;
            }
        }
        public static void NormalizeAngle(ref double startAngle, ref double endAngle, ref double mouseAngle)
        {
            NormalizeAngle(ref startAngle);
            NormalizeAngle(ref endAngle);
            NormalizeAngle(ref mouseAngle);

            // Compare rotation direction
            if (endAngle < startAngle)
            {
                // End angle (outer angle) is smaller than inner angle (start angle), need to add PI
                endAngle += 2 * Math.PI;
            }

            // Handle arc slice crossing 0 degree border
            if (mouseAngle < startAngle)
            {
                // Puts the mouse in that unwrapped range: π/4 becomes 9π/4.
                mouseAngle += 2 * Math.PI;
            }
        }
    }
}
