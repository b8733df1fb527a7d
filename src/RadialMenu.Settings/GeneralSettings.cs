/*
 * Plain user preferences with defaults. Both launch-trigger strings start empty, which
 * NormalizeMouseButton maps to no button.
 */
namespace RadialMenu.Settings;

public class GeneralSettings
{
    #region Properties

    public bool AskBeforeDeleting { get; set; } = true;
    public bool CloseMenuAfterCommand { get; set; } = true;
    public bool OpenMenuAtLastKnownPosition { get; set; } = false;
    public string RhinoMenuLaunchModifierKeys { get; set; } = string.Empty;
    public string RhinoMenuLaunchMouseButton { get; set; } = string.Empty;

    #endregion
}
