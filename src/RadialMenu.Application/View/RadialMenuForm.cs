/*
 * Shows, in a borderless topmost window, the radial menu of the configuration the smart rules pick
 * for the current Rhino selection, and runs the clicked item's macro. Initialize, called by
 * BaseForm.Create once Dependencies is set, loads settings and rules through those services.
 * RhinoSelectionChanged reloads menu contents only when the chosen config name changes. Showing
 * the window starts a timer whose measured intervals drive the menu control's animation, and
 * hiding it stops the timer.
 */
using System;
using System.Diagnostics;
using Eto.Drawing;
using Eto.Forms;
using RadialMenu.Application.Events;
using RadialMenu.Application.Models;
using RadialMenu.Controls.RadialMenu;
using RadialMenu.Controls.RadialMenu.Models;
using RadialMenu.Controls.RadialMenu.Models.Menus;

namespace RadialMenu.Application.View
{
    // The borderless window showing the radial menu of the configuration the smart rules choose for the selection.
    public sealed class RadialMenuForm : BaseForm
    {
        private readonly RadialMenuControl _menuControl = new RadialMenuControl();
        /// <summary>
        /// Eto's UITimer interval is in seconds, so this asks for about 60 ticks per second.
        /// </summary>
        private readonly UITimer _animationTimer = new UITimer { Interval = 1.0 / 60.0 };
        /// <summary>
        /// The real time between ticks is measured rather than assumed from the interval, so
        /// animation speed follows the clock.
        /// </summary>
        private readonly Stopwatch _animationClock = new Stopwatch();
        private ApplicationSettings _settings = new ApplicationSettings();
        private SmartConfigRulesEngine _rulesEngine = new SmartConfigRulesEngine();
        private RhinoSelectedObjects _selectedObjects = new RhinoSelectedObjects(Array.Empty<Rhino.DocObjects.RhinoObject>());
        private string? _configName;

        public event EventHandler<string>? RunRhinoCommand;

        // Raised by the settings editor, which is not part of this window.
        public event EventHandler<RhinoLaunchTriggerCaptureStateChangedEventArgs>? RhinoLaunchTriggerCaptureStateChanged;

        public event EventHandler? RuntimeStorageSynchronizationRequested;

        public event EventHandler? StorageContentsChanged;

        public bool CloseMenuAfterCommand => _settings.General.CloseMenuAfterCommand;

        public bool OpenMenuAtLastKnownPosition => _settings.General.OpenMenuAtLastKnownPosition;

        public override bool Visible
        {
            get => base.Visible;
            set
            {
                base.Visible = value;
                if (value)
                {
                    // Restarting here keeps the time spent hidden out of the first tick's elapsed
                    // value.
                    _animationClock.Restart();
                    _animationTimer.Start();
                }
                else
                {
                    _animationTimer.Stop();
                }
            }
        }

        protected override void Initialize()
        {
            WindowStyle = WindowStyle.None;
            Topmost = true;
            // Goes through the override above, so the timer is stopped and never started while the
            // window is hidden.
            Visible = false;
            _animationTimer.Elapsed += OnAnimationTick;
            _menuControl.OnMenuItemMouseUp += OnMenuItemMouseUp;
            _menuControl.EnableMouseEvents();
            ReloadFromCurrentStorage();
            Content = _menuControl;
        }

        public void ToggleVisible()
        {
            Visible = !Visible;
        }

        // Places the window so that the menu's drawn centre lands on the screen point.
        public void PositionVisualCenterAtScreenPoint(PointF screenPoint)
        {
            // Example: a 400 by 400 window, offset (10, -5) and screen point (1000, 600) give the
            // location (790, 405).
            PointF offset = _menuControl.DrawingCenterOffset;
            Location = new Point(
                (int)Math.Round(screenPoint.X - Width / 2f - offset.X),
                (int)Math.Round(screenPoint.Y - Height / 2f - offset.Y));
        }

        public void ResetVisualCenterOffset()
        {
            _menuControl.UpdateCenterOffset(new PointF(0, 0));
        }

        public void ReloadFromCurrentStorage()
        {
            _settings = Dependencies.AppSettingsService.GetSnapshot();
            _rulesEngine = new SmartConfigRulesEngine(Dependencies.SmartRulesSettingsService.Load());
            // The window is a square whose side is that size cast to int, so 412.7 gives 412.
            int menuSize = (int)_settings.RadialMenuSettings.Shape.GetMaxMenuSize();
            Size = new Size(menuSize, menuSize);
            _menuControl.SetRadialMenuSettings(_settings.RadialMenuSettings);
            // Clearing the name makes the next call reload the menu even when the rules still pick
            // the same config, so the new settings reach the deserialized menu.
            _configName = null;
            // Re-runs the new rules on the last known selection, which is empty until a selection
            // arrives; an empty selection matches a rule with a null criterion or falls back to
            // the default config.
            RhinoSelectionChanged(_selectedObjects);
        }

        public void RhinoSelectionChanged(RhinoSelectedObjects selectedObjects)
        {
            _selectedObjects = selectedObjects;
            string configName = _rulesEngine.GetConfigName(selectedObjects.ObjectTypes);
            // Same config: the current menu and its state are kept.
            if (configName == _configName)
            {
                return;
            }

            _configName = configName;
            string json = Dependencies.MenuDataSettingsService.ReadFromDisk(configName);
            _menuControl.SetMenuContents(string.IsNullOrEmpty(json)
                ? new MenuContents()
                : Dependencies.MenuDataSettingsService.Deserialize(json, _settings.RadialMenuSettings));
            _menuControl.Invalidate(-1);
        }

        private void OnAnimationTick(object? sender, EventArgs e)
        {
            // Reading then restarting gives each tick the time since the previous one, about 16.7
            // ms at 60 ticks a second.
            float elapsedMs = (float)_animationClock.Elapsed.TotalMilliseconds;
            _animationClock.Restart();
            _menuControl.Invalidate(elapsedMs);
        }

        private void OnMenuItemMouseUp(object? sender, MenuMouseEventArgs e)
        {
            // Only items without a child submenu run commands, and the sender must be the MenuItem
            // itself.
            if (sender is not MenuItem item || item.Child != null)
            {
                return;
            }

            RhinoCommandDescription command = item.Contents.RhinoCommand;
            // The Alternate button takes the right macro, any other button the left one; a missing
            // command or macro yields null, and then no event is raised.
            string? script = e.OriginalMouseEvent.Buttons == MouseButtons.Alternate
                ? command?.RightMacro?.Script
                : command?.LeftMacro?.Script;
            if (!string.IsNullOrEmpty(script))
            {
                RunRhinoCommand?.Invoke(this, script);
            }
        }
    }
}
