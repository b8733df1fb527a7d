/*
 * Exposes a settable integer point position for an element.
 */
using Eto.Drawing;

namespace RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces
{
    public interface IPosition
    {
        Point Position
        {
            get;
            set;
        }
    }
}
