/*
 * Small mouse helpers. They turn drag arguments into plain mouse arguments, test for the primary
 * or alternate button while allowing other buttons to be held, and measure the straight-line
 * distance between two points.
 */
using Eto.Drawing;
using Eto.Forms;
using System;

namespace RadialMenu.Controls.Base.Utilities
{
    public static class MouseEventHelpers
    {
        public static MouseEventArgs DragToMouseEvent(DragEventArgs e) =>
            new(e.Buttons, e.Modifiers, e.Location);
        
        public static bool IsPrimaryButton(MouseEventArgs e) =>
            e.Buttons.HasFlag(MouseButtons.Primary);

        public static bool IsAlternateButton(MouseEventArgs e) =>
            e.Buttons.HasFlag(MouseButtons.Alternate);
        
        /// <summary>
        /// Euclidean distance; for example, (0,0) to (3,4) is 5.
        /// </summary>
        public static float Distance(PointF p1, PointF p2)
        {
            float dx = p2.X - p1.X;
            float dy = p2.Y - p1.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
