/*
 * Decides whether a reported mouse button and modifier-key state match the launch trigger
 * configured in general settings. Both configured values are normalized first, and a configuration
 * that is not accepted never matches. After that the button must match and the held modifiers must
 * equal the configured set exactly.
 */
using System;
using System.Collections.Generic;
using RadialMenu.Settings;

namespace RhinoPlugin.Plugin
{
    /// <summary>
    /// Snapshot of which modifier keys are held when a mouse button is pressed; each flag maps to
    /// one name in the matcher's modifier set.
    /// </summary>
    internal readonly struct RhinoMenuLaunchModifierState
    {
        public bool Shift { get; init; }

        public bool Control { get; init; }

        public bool Alt { get; init; }

        public bool Command { get; init; }

        public bool Windows { get; init; }
    }

    internal static class RhinoMenuLaunchTriggerMatcher
    {
        public static bool IsMatch(
            GeneralSettings? generalSettings,
            string actualMouseButton,
            RhinoMenuLaunchModifierState actualModifierState)
        {
            if (generalSettings == null)
            {
                return false;
            }

            string configuredModifierKeys = RhinoMenuLaunchTriggerOptions.NormalizeModifierKeys(
                generalSettings.RhinoMenuLaunchModifierKeys);

            string configuredMouseButton = RhinoMenuLaunchTriggerOptions.NormalizeMouseButton(
                generalSettings.RhinoMenuLaunchMouseButton);
            if (!RhinoMenuLaunchTriggerOptions.IsAcceptedTriggerConfiguration(configuredMouseButton, configuredModifierKeys))
            {
                return false;
            }

            string normalizedMouseButton = RhinoMenuLaunchTriggerOptions.NormalizeMouseButton(actualMouseButton);
            // Button names compare case-insensitively after both sides pass through the same
            // normalization.
            if (!string.Equals(configuredMouseButton, normalizedMouseButton, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            HashSet<string> configuredModifiers = new HashSet<string>(
                RhinoMenuLaunchTriggerOptions.ParseModifierKeys(configuredModifierKeys),
                StringComparer.OrdinalIgnoreCase);

            // These names must match the tokens ParseModifierKeys yields, ignoring case, or a held
            // key can never satisfy the configured set.
            HashSet<string> actualModifierKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (actualModifierState.Shift)
            {
                actualModifierKeys.Add("Shift");
            }

            if (actualModifierState.Control)
            {
                actualModifierKeys.Add("Control");
            }

            if (actualModifierState.Alt)
            {
                actualModifierKeys.Add("Alt");
            }

            if (actualModifierState.Command)
            {
                actualModifierKeys.Add("Command");
            }

            if (actualModifierState.Windows)
            {
                actualModifierKeys.Add("Windows");
            }

            // Exact set equality: with Shift configured, holding Shift and Control returns false,
            // and with no modifiers configured, any held modifier returns false.
            return configuredModifiers.SetEquals(actualModifierKeys);
        }
    }
}
