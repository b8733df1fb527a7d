/*
 * Serializable pair of start and end angles for a menu element. Both default to 0.0, and the
 * constructor stores them without checking their order or range.
 */
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
using System;

namespace RadialMenu.Controls.RadialMenu.Models.Menus
{
    [Serializable]
    public class ElementGeometry : IElementGeometry
    {
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        public ElementGeometry(double startAngle = 0.0d, double endAngle = 0.0d)
        {
            StartAngle = startAngle;
            EndAngle = endAngle;
        }
    }
}
