/*
 * Hosts the radial menu inside Rhino with one form controller per open document, keyed by the
 * document's runtime serial number and created on first toggle. On load it starts logging, a
 * selection tracker, the storage coordinator and the launch-input controller, and subscribes to
 * document activation and closing. Shutdown undoes these steps and disposes every controller.
 * Selection changes go to the matching document's controller, and a storage write in one form
 * marks the other created forms dirty. A licence-driven storage mode change either reloads created
 * forms at once or marks them dirty so they reload when next shown.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.PlugIns;
using RhinoPlugin.Plugin.Services;
using System;
using System.Collections.Generic;
using System.IO;
using RadialMenu.Application.Models;
using RadialMenu.Application.Storage.Services;
using RadialMenu.Application.View;
using RadialMenu.Settings;
using RadialMenu.Licensing;
using RadialMenu.Utilities.Loggers;


namespace RhinoPlugin.Plugin
{
    public sealed class SelectedObjectsChangedEventArgs : EventArgs
    {
        public RhinoSelectedObjects SelectedObjects { get; }

        public SelectedObjectsChangedEventArgs(RhinoSelectedObjects selectedObjects)
        {
            SelectedObjects = selectedObjects;
        }
    }

    // Provides a Rhino PlugIn implementation backed by an Eto UI.
    public class RhinoRadialMenuGpuPlugin : PlugIn
    {
        private string? _workingDirectory;
        private RhinoSelectionTracker? _selectionTracker;
        private PluginRuntimeStorageCoordinator? _runtimeStorageCoordinator;
        private RhinoMenuLaunchInputController? _menuLaunchInputController;

        // This PlugIn supports being loaded after Rhino has started.
        public override PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;
        public event EventHandler<SelectedObjectsChangedEventArgs>? SelectedObjectsChanged;

        /// <summary>
        /// Controllers live until their document closes or the plug-in shuts down; entries are
        /// added only by GetOrCreateFormController.
        /// </summary>
        private readonly Dictionary<uint, RadialMenuFormController> _formControllers = new Dictionary<uint, RadialMenuFormController>();

        public RhinoRadialMenuGpuPlugin()
        {
            Instance = this;
        }

        public static RhinoRadialMenuGpuPlugin? Instance { get; private set; }

        // Get the working directory in which the plugin is installed.
        public string GetWorkingDirectory()
        {
            // Define the working directory containing resources.
            string directory = Path.Combine(SettingsDirectoryAllUsers);
            return directory;
        }

        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            // The working directory must be set first because logging, storage and every later
            // form controller are rooted there.
            _workingDirectory = GetWorkingDirectory();
            PluginLoggingBootstrapper.Initialize(_workingDirectory);

            _selectionTracker = new RhinoSelectionTracker();
            _selectionTracker.SelectionChanged += OnSelectionChanged;
            _selectionTracker.Start();
            RhinoDoc.ActiveDocumentChanged += OnActiveDocumentChanged;
            RhinoDoc.CloseDocument += OnDocumentClosed;
            _runtimeStorageCoordinator = new PluginRuntimeStorageCoordinator(_workingDirectory);
            _runtimeStorageCoordinator.Initialize();
            _menuLaunchInputController = new RhinoMenuLaunchInputController(
                GetCurrentGeneralSettings,
                () => ToggleRadialMenu(RhinoDoc.ActiveDoc));
            _menuLaunchInputController.Start();

            return LoadReturnCode.Success;
        }

        protected override void OnShutdown()
        {
            // The tracker is disposed and the field cleared, so GetSelectedObjects then falls back
            // to an empty selection.
            if (_selectionTracker != null)
            {
                _selectionTracker.SelectionChanged -= OnSelectionChanged;
                _selectionTracker.Dispose();
                _selectionTracker = null;
            }
            RhinoDoc.ActiveDocumentChanged -= OnActiveDocumentChanged;
            RhinoDoc.CloseDocument -= OnDocumentClosed;
            _menuLaunchInputController?.Dispose();
            _menuLaunchInputController = null;

            // Each controller closes its form and detaches its events, and the dictionary is then
            // emptied so no controller outlives shutdown.
            foreach (RadialMenuFormController controller in _formControllers.Values)
            {
                controller.Dispose();
            }
            _formControllers.Clear();
            _runtimeStorageCoordinator = null;
            _workingDirectory = null;

            base.OnShutdown();
        }

        public RhinoSelectedObjects GetSelectedObjects()
        {
            return GetSelectedObjects(RhinoDoc.ActiveDoc);
        }

        internal GeneralSettings GetCurrentGeneralSettings()
        {
            // The storage mode is resynchronized before settings are read, so a licence change
            // switches the settings source first; forms are only marked dirty here, not reloaded.
            _SynchronizeRuntimeStorageModeIfNeeded(reloadCreatedForms: false);
            return _runtimeStorageCoordinator?.GetCurrentGeneralSettings() ?? new GeneralSettings();
        }

        internal void ToggleRadialMenu(RhinoDoc? document)
        {
            if (document == null)
            {
                return;
            }

            // The controller is fetched before synchronizing so IsCreated tells whether an
            // existing form needs an immediate reload; a fresh controller has no form and builds
            // one from current storage when toggled.
            RadialMenuFormController controller = GetOrCreateFormController(document);
            _SynchronizeRuntimeStorageModeIfNeeded(reloadCreatedForms: controller.IsCreated);
            controller.ToggleVisible();
        }

        private void OnSelectionChanged(RhinoDoc document, RhinoSelectedObjects selectedObjects)
        {
            // A null document, or one without a controller, skips the form update, but the public
            // event below is still raised.
            if (document != null
                && _formControllers.TryGetValue(document.RuntimeSerialNumber, out RadialMenuFormController? controller))
            {
                controller.NotifySelectionChanged(selectedObjects);
            }

            SelectedObjectsChanged?.Invoke(this, new SelectedObjectsChangedEventArgs(selectedObjects));
        }

        private void OnRhinoLaunchTriggerCaptureStateChanged(bool isCapturing)
        {
            _menuLaunchInputController?.SetCaptureActive(isCapturing);
        }

        private void OnRuntimeStorageSynchronizationRequested()
        {
            _SynchronizeRuntimeStorageModeIfNeeded(reloadCreatedForms: false);
        }

        /// <summary>
        /// Called when one form writes storage. That form already shows the new contents and is
        /// marked synchronized, while every other created form is marked dirty and reloads when
        /// next shown or activated. Uncreated controllers are skipped because they read storage
        /// when their form is built.
        /// </summary>
        private void OnStorageContentsChanged(uint sourceDocumentRuntimeSerialNumber)
        {
            foreach (KeyValuePair<uint, RadialMenuFormController> pair in _formControllers)
            {
                if (!pair.Value.IsCreated)
                {
                    continue;
                }

                if (pair.Key == sourceDocumentRuntimeSerialNumber)
                {
                    pair.Value.MarkStorageSynchronized();
                    continue;
                }

                pair.Value.MarkStorageDirty();
            }
        }

        private void _SynchronizeRuntimeStorageModeIfNeeded(bool reloadCreatedForms)
        {
            // Nothing happens unless the resolved storage mode actually changed.
            if (_runtimeStorageCoordinator == null || !_runtimeStorageCoordinator.SynchronizeIfNeeded())
            {
                return;
            }

            if (!reloadCreatedForms)
            {
                // The created forms reload when they are next shown
                foreach (RadialMenuFormController controller in _formControllers.Values)
                {
                    controller.MarkStorageDirty();
                }

                return;
            }

            // Immediate reload covers only created forms whose document still resolves from its
            // serial number; each one then gets its document's current selection.
            foreach (RadialMenuFormController controller in _formControllers.Values)
            {
                if (!controller.IsCreated)
                {
                    continue;
                }

                RhinoDoc? document = RhinoDoc.FromRuntimeSerialNumber(controller.DocumentRuntimeSerialNumber);
                if (document != null)
                {
                    controller.ReloadFromCurrentStorage(GetSelectedObjects(document));
                }
            }
        }

        private RhinoSelectedObjects GetSelectedObjects(RhinoDoc? document)
        {
            // Falls back to an empty selection when the tracker is absent, such as before load or
            // after shutdown.
            return _selectionTracker?.GetSelectedObjects(document)
                ?? new RhinoSelectedObjects(Array.Empty<RhinoObject>());
        }

        private RadialMenuFormController GetOrCreateFormController(RhinoDoc document)
        {
            uint runtimeSerialNumber = document.RuntimeSerialNumber;
            if (_formControllers.TryGetValue(runtimeSerialNumber, out RadialMenuFormController? existingController))
            {
                return existingController;
            }

            RadialMenuFormController controller = new RadialMenuFormController(
                document,
                _workingDirectory!,
                () => _runtimeStorageCoordinator!.CreateViewModelDependencySet(),
                () => GetSelectedObjects(document),
                OnRhinoLaunchTriggerCaptureStateChanged,
                OnRuntimeStorageSynchronizationRequested,
                OnStorageContentsChanged);
            _formControllers[runtimeSerialNumber] = controller;

            return controller;
        }

        private void OnActiveDocumentChanged(object? sender, DocumentEventArgs e)
        {
            if (e?.Document == null)
            {
                return;
            }

            if (_formControllers.TryGetValue(e.Document.RuntimeSerialNumber, out RadialMenuFormController? controller))
            {
                // Only a visible, dirty form reloads on activation; hidden forms reload when next
                // shown.
                controller.ReloadVisibleFromCurrentStorageIfDirty();
            }
        }

        private void OnDocumentClosed(object? sender, DocumentEventArgs e)
        {
            // When the closing document is known, only its state is removed; otherwise every
            // controller is checked for a document that no longer resolves.
            if (e?.Document != null)
            {
                RemoveDocumentState(e.Document.RuntimeSerialNumber);
                return;
            }

            CleanupClosedDocumentState();
        }

        private void RemoveDocumentState(uint documentRuntimeSerialNumber)
        {
            if (_formControllers.TryGetValue(documentRuntimeSerialNumber, out RadialMenuFormController? controller))
            {
                controller.Dispose();
                _ = _formControllers.Remove(documentRuntimeSerialNumber);
            }

            // The tracker drops the document even when no controller was ever created for it.
            _selectionTracker?.ForgetDocument(documentRuntimeSerialNumber);
        }

        private void CleanupClosedDocumentState()
        {
            // Dead serial numbers are gathered first because removing entries while enumerating
            // the dictionary's keys would throw.
            List<uint> deadDocumentSerialNumbers = new List<uint>();
            foreach (uint runtimeSerialNumber in _formControllers.Keys)
            {
                if (RhinoDoc.FromRuntimeSerialNumber(runtimeSerialNumber) == null)
                {
                    deadDocumentSerialNumbers.Add(runtimeSerialNumber);
                }
            }

            foreach (uint runtimeSerialNumber in deadDocumentSerialNumbers)
            {
                RemoveDocumentState(runtimeSerialNumber);
            }
        }
    }
}
