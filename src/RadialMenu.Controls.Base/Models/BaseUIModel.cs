/*
 * Common state of a UI element: a new Guid per instance, size, enabled and hover flags, and a
 * theme that subclasses supply.
 */
using System;

namespace RadialMenu.Controls.Base.Models;

public abstract class BaseUIModel
{
    public Guid ID { get; } = Guid.NewGuid();
    public virtual int Width { get; set; }
    public virtual int Height { get; set; }
    public bool IsEnabled { get; set; } = true;
    public bool IsHovered { get; set; }
    protected abstract BaseUITheme Theme { get; }
}
