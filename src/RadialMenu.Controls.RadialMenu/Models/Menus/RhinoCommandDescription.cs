/*
 * Serializable link from a command GUID to optional left and right macros. Each macro carries a
 * script, a tooltip and a trigger key.
 */
using System;

namespace RadialMenu.Controls.RadialMenu.Models.Menus
{
    [Serializable]
    public class RhinoCommandDescription
    {
        public Guid CommandGuid;
        public RhinoCommand? LeftMacro;
        public RhinoCommand? RightMacro;
    }

    [Serializable]
    public class RhinoCommand
    {
        public string Script;
        public string Tooltip;
        public char TriggerKey;
    }
}
