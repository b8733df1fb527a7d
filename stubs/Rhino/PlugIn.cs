// Stand-in for RhinoCommon's Rhino.PlugIns (Rhino is not served here): a plug-in that the host loads and shuts down.
using Rhino.Commands;

namespace Rhino.PlugIns;

public enum PlugInLoadTime { WhenNeeded }

public enum LoadReturnCode { Success, ErrorShowDialog }

public abstract class PlugIn
{
    private readonly List<Command> _commands = new();

    public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;

    /// <summary>The settings folder the host gave at load.</summary>
    public string SettingsDirectoryAllUsers { get; private set; } = string.Empty;

    protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;

    protected virtual void OnShutdown() { }

    /// <summary>Host: creates the plug-in of that type and every command of its assembly, then loads it;
    /// throws with the plug-in's message when OnLoad fails.</summary>
    public static PlugIn Load(Type plugInType, string settingsDirectoryAllUsers)
    {
        PlugIn plugIn = (PlugIn)Activator.CreateInstance(plugInType)!;
        plugIn.SettingsDirectoryAllUsers = settingsDirectoryAllUsers;
        foreach (Type type in plugInType.Assembly.GetTypes().Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(Command))))
        {
            Command command = (Command)Activator.CreateInstance(type)!;
            command.PlugIn = plugIn;
            plugIn._commands.Add(command);
        }

        string errorMessage = string.Empty;
        if (plugIn.OnLoad(ref errorMessage) != LoadReturnCode.Success)
        {
            throw new InvalidOperationException(errorMessage);
        }

        Command.Registered.AddRange(plugIn._commands);
        return plugIn;
    }

    /// <summary>Host: shuts the loaded plug-in down and drops its commands.</summary>
    public void Shutdown()
    {
        Command.Registered.RemoveAll(_commands.Contains);
        OnShutdown();
    }
}
