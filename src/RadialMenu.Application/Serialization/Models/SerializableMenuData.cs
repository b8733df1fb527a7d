/*
 * Data shapes for a saved menu tree. The menu data holds a flat list of submenus, each with its
 * menu items. Items point down to a child submenu by id, and submenus point up to their parent
 * item by guid. Content, geometry and command objects start non-null, so a new item is complete
 * without further setup.
 */
using System;
using System.Collections.Generic;

namespace RadialMenu.Application.Serialization.Models;

public class SerializableMenuData
{
    public string Version { get; set; } = "1.0";
    /// <summary>
    /// Set to the UTC time when the instance is created, unless a deserialized value overwrites it.
    /// </summary>
    public DateTime LastModified { get; set; } = DateTime.UtcNow;
    public List<SerializableSubmenu> Submenus { get; set; } = new();
}

public class SerializableSubmenu
{
    public Guid Id { get; set; }
    public int Level { get; set; }
    /// <summary>
    /// Null when the submenu has no parent item.
    /// </summary>
    public Guid? ParentMenuItemGuid { get; set; }
    public List<SerializableMenuItem> MenuItems { get; set; } = new();
}

public class SerializableMenuItem
{
    public Guid Id { get; set; }
    public Guid? ChildSubmenuId { get; set; }
    public SerializableMenuItemContent Content { get; set; } = new();
    public SerializableMenuItemGeometry Geometry { get; set; } = new();
}

public class SerializableMenuItemContent
{
    /// <summary>
    /// Holds a single character, not a string.
    /// </summary>
    public char Label { get; set; }
    public string? IconFilePath { get; set; }
    public SerializableRhinoCommand RhinoCommand { get; set; } = new();
    public bool HasIcon { get; set; }
}

public class SerializableMenuItemGeometry
{
    /// <summary>
    /// The start and end angles of the item's segment.
    /// </summary>
    public double StartAngle { get; set; }
    public double EndAngle { get; set; }
}

public class SerializableRhinoCommand
{
    public Guid CommandGuid { get; set; }
    public SerializableRhinoMacro? LeftMacro { get; set; }
    public SerializableRhinoMacro? RightMacro { get; set; }
}

public class SerializableRhinoMacro
{
    public string? Script { get; set; }
    public string? Tooltip { get; set; }
    public char TriggerKey { get; set; }
}

public class SerializableSmartConfigRule
{
    public string? MenuName { get; set; }
    public List<string> Criteria { get; set; } = new();
}
