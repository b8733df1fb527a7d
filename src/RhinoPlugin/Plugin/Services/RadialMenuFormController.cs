/*
 * Owns the radial menu form for one Rhino document: it builds the form lazily on first toggle,
 * forwards the form's events to plug-in callbacks and runs its Rhino commands. A dirty flag
 * records that storage changed since the form last loaded. A reload or MarkStorageSynchronized
 * clears it, and it is acted on when the form is shown or, if already visible, when its document
 * becomes active. The form's location is remembered on hide and after cursor placement, so the
 * menu can reopen there when the form asks for it.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using RadialMenu.Application.Events;
using RadialMenu.Application.Models;
using RadialMenu.Application.View;
using Rhino;
using Rhino.UI;

namespace RhinoPlugin.Plugin.Services
{
    internal sealed class RadialMenuFormController : IDisposable
    {
        private readonly RhinoDoc _document;
        private readonly string _workingDirectory;
        private readonly Func<ViewModelDependencySet> _dependencySetFactory;
        private readonly Func<RhinoSelectedObjects> _selectedObjectsProvider;
        private readonly Action<bool> _captureStateChangedHandler;
        private readonly Action _runtimeStorageSynchronizationRequestedHandler;
        private readonly Action<uint> _storageContentsChangedHandler;

        /// <summary>
        /// Null until the first toggle and again after Dispose; IsCreated reports this.
        /// </summary>
        private RadialMenuForm? _radialMenuForm;
        private bool _isStorageDirty;
        /// <summary>
        /// _hasLastKnownFormLocation separates a remembered location from the default Point, which
        /// could also be a real screen position.
        /// </summary>
        private Point _lastKnownFormLocation;
        private bool _hasLastKnownFormLocation;

        public RadialMenuFormController(
            RhinoDoc document,
            string workingDirectory,
            Func<ViewModelDependencySet> dependencySetFactory,
            Func<RhinoSelectedObjects> selectedObjectsProvider,
            Action<bool> captureStateChangedHandler,
            Action runtimeStorageSynchronizationRequestedHandler,
            Action<uint> storageContentsChangedHandler)
        {
            _document = document ?? throw new ArgumentNullException(nameof(document));
            _workingDirectory = workingDirectory ?? throw new ArgumentNullException(nameof(workingDirectory));
            _dependencySetFactory = dependencySetFactory ?? throw new ArgumentNullException(nameof(dependencySetFactory));
            _selectedObjectsProvider = selectedObjectsProvider ?? throw new ArgumentNullException(nameof(selectedObjectsProvider));
            _captureStateChangedHandler = captureStateChangedHandler ?? throw new ArgumentNullException(nameof(captureStateChangedHandler));
            _runtimeStorageSynchronizationRequestedHandler = runtimeStorageSynchronizationRequestedHandler
                ?? throw new ArgumentNullException(nameof(runtimeStorageSynchronizationRequestedHandler));
            _storageContentsChangedHandler = storageContentsChangedHandler
                ?? throw new ArgumentNullException(nameof(storageContentsChangedHandler));
        }

        public uint DocumentRuntimeSerialNumber => _document.RuntimeSerialNumber;

        public bool IsCreated => _radialMenuForm != null;

        public bool IsVisible => _radialMenuForm?.Visible ?? false;

        public void ToggleVisible()
        {
            RadialMenuForm form = EnsureCreated();
            // When showing, pending storage changes load and the form is placed before it becomes
            // visible; when hiding, its location is saved for the next opening.
            if (!form.Visible)
            {
                ReloadFromCurrentStorageIfDirty();
                PositionFormForDisplay(form);
            }
            else
            {
                RememberCurrentFormLocation(form);
            }

            form.ToggleVisible();
        }

        public void NotifySelectionChanged(RhinoSelectedObjects selectedObjects)
        {
            if (_radialMenuForm != null)
            {
                _radialMenuForm.RhinoSelectionChanged(selectedObjects);
            }
        }

        public void ReloadFromCurrentStorage(RhinoSelectedObjects selectedObjects)
        {
            if (_radialMenuForm == null)
            {
                return;
            }

            // The selection is reapplied after the reload so the reloaded menu reflects the
            // document's current selection.
            _radialMenuForm.ReloadFromCurrentStorage();
            _radialMenuForm.RhinoSelectionChanged(selectedObjects);
            _isStorageDirty = false;
        }

        public void MarkStorageDirty()
        {
            // A controller without a form stays clean, since a form built later reads current
            // storage anyway.
            if (_radialMenuForm == null)
            {
                return;
            }

            _isStorageDirty = true;
        }

        public void MarkStorageSynchronized()
        {
            // Used for the form that wrote storage itself, so it does not reload its own changes.
            _isStorageDirty = false;
        }

        public void ReloadVisibleFromCurrentStorageIfDirty()
        {
            // Hidden or uncreated forms wait, and ToggleVisible reloads them when they are next
            // shown.
            if (_radialMenuForm == null || !_radialMenuForm.Visible)
            {
                return;
            }

            ReloadFromCurrentStorageIfDirty();
        }

        public void Dispose()
        {
            // Without a form there is nothing to close; a second call also returns here.
            if (_radialMenuForm == null)
            {
                return;
            }

            // Handlers are detached and the form dropped, so a later toggle builds a new form with
            // a clean flag.
            _radialMenuForm.Close();
            _radialMenuForm.RunRhinoCommand -= OnRunRhinoCommand;
            _radialMenuForm.RhinoLaunchTriggerCaptureStateChanged -= OnRhinoLaunchTriggerCaptureStateChanged;
            _radialMenuForm.RuntimeStorageSynchronizationRequested -= OnRuntimeStorageSynchronizationRequested;
            _radialMenuForm.StorageContentsChanged -= OnStorageContentsChanged;
            _radialMenuForm = null;
            _isStorageDirty = false;
        }

        private RadialMenuForm EnsureCreated()
        {
            if (_radialMenuForm != null)
            {
                return _radialMenuForm;
            }

            // Prefers this document's main window and falls back to Rhino's main window; the same
            // owner is passed for both owner arguments.
            Window? owner = RhinoEtoApp.MainWindowForDocument(_document) ?? RhinoEtoApp.MainWindow;
            _radialMenuForm = BaseForm.Create<RadialMenuForm>(
                owner,
                owner,
                _workingDirectory,
                _dependencySetFactory());
            _radialMenuForm.RunRhinoCommand += OnRunRhinoCommand;
            _radialMenuForm.RhinoLaunchTriggerCaptureStateChanged += OnRhinoLaunchTriggerCaptureStateChanged;
            _radialMenuForm.RuntimeStorageSynchronizationRequested += OnRuntimeStorageSynchronizationRequested;
            _radialMenuForm.StorageContentsChanged += OnStorageContentsChanged;
            // The new form starts with the document's current selection, since it missed earlier
            // selection events.
            _radialMenuForm.RhinoSelectionChanged(_selectedObjectsProvider());

            return _radialMenuForm;
        }

        private void OnRunRhinoCommand(object sender, string command)
        {
            // The menu is hidden and focus returned to Rhino before the script runs, but only when
            // the form asks to close after commands.
            if (_radialMenuForm != null
                && _radialMenuForm.CloseMenuAfterCommand
                && _radialMenuForm.Visible)
            {
                RememberCurrentFormLocation(_radialMenuForm);
                _radialMenuForm.Visible = false;
                _radialMenuForm.SetRhinoWindowFocus();
            }

            RhinoApp.RunMenuScript(command);
        }

        private void OnRhinoLaunchTriggerCaptureStateChanged(object sender, RhinoLaunchTriggerCaptureStateChangedEventArgs e)
        {
            // A null event argument is treated as capture ended.
            _captureStateChangedHandler(e?.IsCapturing ?? false);
        }

        private void OnRuntimeStorageSynchronizationRequested(object sender, EventArgs e)
        {
            _runtimeStorageSynchronizationRequestedHandler();
        }

        private void OnStorageContentsChanged(object sender, EventArgs e)
        {
            // Reports this document's serial number so the plug-in can tell the writing form from
            // the others.
            _storageContentsChangedHandler(_document.RuntimeSerialNumber);
        }

        private void PositionFormCenterAtCursor(RadialMenuForm form)
        {
            form.PositionVisualCenterAtScreenPoint(Mouse.Position);
        }

        private void PositionFormForDisplay(RadialMenuForm form)
        {
            // Reopens at the saved location only if the form requests it and a location exists;
            // otherwise the visual center is reset, centered on the cursor, and that spot is
            // saved.
            if (form.OpenMenuAtLastKnownPosition && _hasLastKnownFormLocation)
            {
                form.Location = _lastKnownFormLocation;
                return;
            }

            form.ResetVisualCenterOffset();
            PositionFormCenterAtCursor(form);
            RememberCurrentFormLocation(form);
        }

        private void RememberCurrentFormLocation(RadialMenuForm form)
        {
            if (form == null)
            {
                return;
            }

            _lastKnownFormLocation = form.Location;
            _hasLastKnownFormLocation = true;
        }

        private void ReloadFromCurrentStorageIfDirty()
        {
            if (!_isStorageDirty)
            {
                return;
            }

            // Reloads with a fresh selection from the provider, which also clears the dirty flag.
            ReloadFromCurrentStorage(_selectedObjectsProvider());
        }
    }
}
