/*
 * Angular span of an element as a start angle and an end angle, both settable.
 */
namespace RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces
{
    public interface IElementGeometry
    {
        double StartAngle
        {
            get;
            set;
        }

        double EndAngle
        {
            get;
            set;
        }
    }
}
