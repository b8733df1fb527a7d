namespace RadialMenu.Settings;

/// <summary>
/// The canonical text of the launch trigger settings: a mouse button and '+'-separated modifier keys.
/// </summary>
public static class RhinoMenuLaunchTriggerOptions
{
    #region Fields

    /// <summary>
    /// Array order is the canonical output order, e.g. 'alt+shift' normalizes to 'Shift+Alt'.
    /// </summary>
    public static readonly string[] ModifierKeys = { "Shift", "Control", "Alt", "Command", "Windows" };
    public static readonly string[] MouseButtons = { "Left", "Right", "Middle", "Button4", "Button5" };

    #endregion

    #region Methods - Static

    /// <summary>
    /// The known modifiers named in the text, each once, in canonical order and case, joined by '+'.
    /// </summary>
    public static string NormalizeModifierKeys(string? modifierKeys) => string.Join("+", ParseModifierKeys(modifierKeys));

    /// <summary>
    /// The known modifiers named in the text, each once, in canonical order and case.
    /// </summary>
    public static IEnumerable<string> ParseModifierKeys(string? modifierKeys)
    {
        var named = (modifierKeys ?? string.Empty).Split('+', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        // Output walks ModifierKeys rather than the input, so unknown names drop out and
        // duplicates collapse. Null or empty input gives an empty list.
        return ModifierKeys.Where(key => named.Contains(key, StringComparer.OrdinalIgnoreCase)).ToList();
    }

    /// <summary>
    /// The canonical name of a known mouse button, or "".
    /// </summary>
    public static string NormalizeMouseButton(string? mouseButton) =>
        MouseButtons.FirstOrDefault(button => string.Equals(button, mouseButton?.Trim(), StringComparison.OrdinalIgnoreCase)) ?? string.Empty;

    /// <summary>
    /// A trigger needs a button; the left and right buttons need a modifier too, so that a plain click stays a click.
    /// </summary>
    public static bool IsAcceptedTriggerConfiguration(string? mouseButton, string? modifierKeys)
    {
        var button = NormalizeMouseButton(mouseButton);
        if (button.Length == 0)
        {
            return false;
        }

        // Middle, Button4 and Button5 are accepted alone. Left and Right need a known modifier,
        // e.g. 'Right' with 'Fn' is rejected.
        return (button != "Left" && button != "Right") || ParseModifierKeys(modifierKeys).Any();
    }

    #endregion
}
