using RadialMenu.Controls.RadialMenu.Models.Settings;
using RadialMenu.Settings;

namespace RadialMenu.Application.Models
{
    /// <summary>
    /// All the application settings: the menu's shape, theme and animations, the general options and the shadow.
    /// </summary>
    public sealed class ApplicationSettings
    {
        public RadialMenuSettings RadialMenuSettings { get; set; } = new RadialMenuSettings();
        public GeneralSettings General { get; set; } = new GeneralSettings();
        public ShadowSettings Shadow { get; set; } = new ShadowSettings();

        /// <summary>
        /// Copies every value of the source into new objects of this instance.
        /// </summary>
        public void CopyFrom(ApplicationSettings source)
        {
            // New objects, not the source's references, so later edits to this instance's General
            // or Shadow never reach the source.
            RadialMenuSettings = new RadialMenuSettings();
            RadialMenuSettings.CopyFrom(source.RadialMenuSettings);
            General = new GeneralSettings
            {
                AskBeforeDeleting = source.General.AskBeforeDeleting,
                CloseMenuAfterCommand = source.General.CloseMenuAfterCommand,
                OpenMenuAtLastKnownPosition = source.General.OpenMenuAtLastKnownPosition,
                RhinoMenuLaunchModifierKeys = source.General.RhinoMenuLaunchModifierKeys,
                RhinoMenuLaunchMouseButton = source.General.RhinoMenuLaunchMouseButton
            };
            Shadow = _CopyShadow(source.Shadow);
            // The menu settings' shadow is overwritten from Shadow, so the source's menu shadow is
            // discarded and both copies match afterwards.
            SyncShadowToRadialMenuSettings();
        }

        /// <summary>
        /// Gives the menu settings a copy of this instance's shadow.
        /// </summary>
        public void SyncShadowToRadialMenuSettings()
        {
            // A copy, not the same object: later changes to Shadow need another call to reach the
            // menu settings.
            RadialMenuSettings.Shadow = _CopyShadow(Shadow);
        }

        /// <summary>
        /// Any new ShadowSettings property must be added here, or copies drop it.
        /// </summary>
        private static ShadowSettings _CopyShadow(ShadowSettings shadow) => new ShadowSettings
        {
            Enabled = shadow.Enabled,
            OffsetX = shadow.OffsetX,
            OffsetY = shadow.OffsetY,
            SigmaX = shadow.SigmaX,
            SigmaY = shadow.SigmaY,
            Opacity = shadow.Opacity
        };
    }
}
