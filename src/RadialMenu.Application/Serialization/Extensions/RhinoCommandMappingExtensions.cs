/*
 * Maps a command description to and from its serializable model. The description pairs a left and
 * a right macro with a command GUID, and each macro is handed to the macro mapping extensions.
 */
using RadialMenu.Application.Serialization.Models;

using RadialMenu.Controls.RadialMenu.Models.Menus;

namespace RadialMenu.Application.Serialization.Extensions
{
    public static class RhinoCommandMappingExtensions
    {
        public static SerializableRhinoCommand ToSerializable(
            this RhinoCommandDescription command)
        {
            return new SerializableRhinoCommand
            {
                LeftMacro = command.LeftMacro?.ToSerializable(),
                RightMacro = command.RightMacro?.ToSerializable(),
                CommandGuid = command.CommandGuid
            };
        }

        public static RhinoCommandDescription ToRhinoCommand(
            this SerializableRhinoCommand serializedRhinoCommand)
        {
            return new RhinoCommandDescription()
            { 
                LeftMacro = serializedRhinoCommand.LeftMacro.ToRhinoCommand(), 
                RightMacro = serializedRhinoCommand.RightMacro.ToRhinoCommand(),
                CommandGuid = serializedRhinoCommand.CommandGuid
            };
        }
    }
}
