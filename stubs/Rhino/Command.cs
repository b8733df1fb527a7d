// Stand-in for RhinoCommon's Rhino.Commands (Rhino is not served here): commands the host runs by English name.
using Rhino.PlugIns;

namespace Rhino.Commands;

public enum Result { Success, Nothing, Failure, UnknownCommand }

public enum RunMode { Interactive }

public abstract class Command
{
    internal static readonly List<Command> Registered = new();

    public abstract string EnglishName { get; }

    public PlugIn? PlugIn { get; internal set; }

    protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

    /// <summary>Host: runs the loaded plug-ins' command of that English name (any case) on the active document.</summary>
    public static Result Run(string englishName)
    {
        Command? command = Registered.Find(c => string.Equals(c.EnglishName, englishName, StringComparison.OrdinalIgnoreCase));
        return command == null ? Result.UnknownCommand : command.RunCommand(RhinoDoc.ActiveDoc!, RunMode.Interactive);
    }
}
