namespace RadialMenu.Utilities.MouseHook;

public static class MouseHookFactory
{
    /// <summary>
    /// Every build targets macOS, so this always returns the macOS hook.
    /// </summary>
    public static IMouseHook Create()
    {
        // Each call builds a new hook; none is cached or shared.
        return new MacOsMouseHook();
    }
}
