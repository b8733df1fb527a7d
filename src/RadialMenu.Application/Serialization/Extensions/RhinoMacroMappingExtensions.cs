/*
 * Copies a macro's script, tooltip and trigger key into a serializable model and back.
 */
namespace RadialMenu.Application.Serialization.Extensions
{
    public static class RhinoMacroMappingExtensions
    {
        public static Models.SerializableRhinoMacro ToSerializable(
            this Controls.RadialMenu.Models.Menus.RhinoCommand macro)
        {
            // Saving has no null check, so macro must be non-null here, unlike on load.
            return new Models.SerializableRhinoMacro
            {
                Script = macro.Script,
                Tooltip = macro.Tooltip,
                TriggerKey = macro.TriggerKey
            };
        }

        public static Controls.RadialMenu.Models.Menus.RhinoCommand ToRhinoCommand(
            this Models.SerializableRhinoMacro serializedRhinoMacro)
        {
            var outputRhinoMacro = new Controls.RadialMenu.Models.Menus.RhinoCommand();
            // A null input yields a default RhinoCommand instead of null. This lets callers, such
            // as the command mapping, call this on possibly null macros without guarding.
            if (serializedRhinoMacro == null)
            {
                return outputRhinoMacro;
            }
            outputRhinoMacro.Script = serializedRhinoMacro.Script;
            outputRhinoMacro.Tooltip = serializedRhinoMacro.Tooltip;
            outputRhinoMacro.TriggerKey = serializedRhinoMacro.TriggerKey;
            return outputRhinoMacro;
        }
    }
}
