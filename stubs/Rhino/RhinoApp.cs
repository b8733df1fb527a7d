// Stand-in for RhinoCommon's RhinoApp (Rhino is not served here): menu scripts are printed and kept, not run.
namespace Rhino;

public static class RhinoApp
{
    /// <summary>The scripts given to RunMenuScript, oldest first (for the host and tests).</summary>
    public static List<string> MenuScripts { get; } = new();

    /// <summary>
    /// Only prints and records the script, which Rhino would run.
    /// </summary>
    public static void RunMenuScript(string script)
    {
        Console.WriteLine($"RunMenuScript: {script}");
        MenuScripts.Add(script);
    }
}
