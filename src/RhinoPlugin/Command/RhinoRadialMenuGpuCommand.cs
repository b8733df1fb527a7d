/*
 * Registers the SmartPieMenu command, which hands the active document to the owning plug-in's
 * radial menu toggle.
 */
using Rhino;
using Rhino.Commands;
using RhinoPlugin.Plugin;

namespace RhinoPlugin.Command
{
    public class RhinoRadialMenuGpuCommand : Rhino.Commands.Command
    {
        public RhinoRadialMenuGpuCommand()
        {
            Instance = this;
        }

        public static RhinoRadialMenuGpuCommand Instance { get; private set; }

        public override string EnglishName => "SmartPieMenu";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            //! Toggle Radial Menu!
            if (PlugIn is RhinoRadialMenuGpuPlugin plugin)
            {
                plugin.ToggleRadialMenu(doc);
                return Result.Nothing;
            }
            // Reached when the command's plug-in is not the radial menu plug-in, so nothing is
            // toggled.
            return Result.Failure;
        }
    }
}
