using System;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
using Eto.Forms;

namespace RadialMenu.Controls.RadialMenu.Models;

/// <summary>
/// Represents radial menu mouse move event data.
/// </summary>
public partial class MenuMouseEventArgs: EventArgs
{
    #region Fields

    /// <summary>
    /// Original mouse event.
    /// </summary>
    public MouseEventArgs OriginalMouseEvent;

    #endregion

    #region Properties

    /// <summary>
    /// Source where mouse was before the event.
    /// </summary>
    public (IContainer container, IElement segment) Source { get; }

    /// <summary>
    /// Destination where mouse is now.
    /// </summary>
    public (IContainer container, IElement segment) Destination { get; }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuMouseEventArgs"/> class.
    /// </summary>
    /// <param name="source">Source from where mouse was before.</param>
    /// <param name="destination">Destination where mouse is now.</param>
    /// <param name="ev">Original mouse event.</param>
    public MenuMouseEventArgs(
            (IContainer container, IElement segment) source,
            (IContainer container, IElement segment) destination,
            MouseEventArgs ev)
    {
        // This constructor leaves MousePoint, DrawContext, MenuElement, MenuContainer and UiKind
        // at their defaults. Only the source, destination and original event are set.
        OriginalMouseEvent = ev;

        Source = source;
        Destination = destination;
    }
    #endregion
}
