/*
 * Caches one selection snapshot per document. After Start, each select, deselect or deselect-all
 * event drops that document's snapshot, rebuilds it from the document's current selection and
 * raises SelectionChanged with the new snapshot. Outside those events, GetSelectedObjects fills
 * the cache on the first request for a document. ForgetDocument lets callers drop an entry.
 * Dispose unsubscribes and clears the cache, so a later Start begins empty.
 */
using System;
using System.Collections.Generic;
using RadialMenu.Application.Models;
using Rhino;
using Rhino.DocObjects;

namespace RhinoPlugin.Plugin
{
    // Follows Rhino's selection events and keeps each document's selected objects.
    internal sealed class RhinoSelectionTracker : IDisposable
    {
        /// <summary>
        /// Keyed by the document's RuntimeSerialNumber, which is the same key ForgetDocument takes.
        /// </summary>
        private readonly Dictionary<uint, RhinoSelectedObjects> _selectedObjectsByDocument = new Dictionary<uint, RhinoSelectedObjects>();
        private bool _isStarted;

        public event Action<RhinoDoc, RhinoSelectedObjects>? SelectionChanged;

        public void Start()
        {
            if (_isStarted)
            {
                return;
            }

            RhinoDoc.SelectObjects += OnSelectObjects;
            // Deselection reuses OnSelectObjects, because both events carry the same argument type
            // and need the same refresh.
            RhinoDoc.DeselectObjects += OnSelectObjects;
            RhinoDoc.DeselectAllObjects += OnDeselectAllObjects;
            _isStarted = true;
        }

        public RhinoSelectedObjects GetSelectedObjects(RhinoDoc? document)
        {
            if (document == null)
            {
                // With no document, a new empty snapshot is returned and nothing is cached.
                return new RhinoSelectedObjects(Array.Empty<RhinoObject>());
            }

            if (!_selectedObjectsByDocument.TryGetValue(document.RuntimeSerialNumber, out RhinoSelectedObjects? selectedObjects))
            {
                // Lights and grips are left out of the snapshot.
                selectedObjects = new RhinoSelectedObjects(document.Objects.GetSelectedObjects(false, false));
                _selectedObjectsByDocument[document.RuntimeSerialNumber] = selectedObjects;
            }

            return selectedObjects;
        }

        public void ForgetDocument(uint documentRuntimeSerialNumber)
        {
            // Removing a key that isn't present does nothing, so forgetting an unknown document is
            // allowed.
            _ = _selectedObjectsByDocument.Remove(documentRuntimeSerialNumber);
        }

        public void Dispose()
        {
            if (!_isStarted)
            {
                return;
            }

            RhinoDoc.SelectObjects -= OnSelectObjects;
            RhinoDoc.DeselectObjects -= OnSelectObjects;
            RhinoDoc.DeselectAllObjects -= OnDeselectAllObjects;
            // Clearing drops snapshots that would go stale while no selection events are being
            // followed.
            _selectedObjectsByDocument.Clear();
            _isStarted = false;
        }

        private void OnSelectObjects(object? sender, RhinoObjectSelectionEventArgs e)
        {
            OnDocumentSelectionChanged(e.Document);
        }

        private void OnDeselectAllObjects(object? sender, RhinoDeselectAllObjectsEventArgs e)
        {
            OnDocumentSelectionChanged(e.Document);
        }

        private void OnDocumentSelectionChanged(RhinoDoc document)
        {
            // The old snapshot is dropped first, so GetSelectedObjects rebuilds it from the
            // document's current selection before any handler sees it.
            ForgetDocument(document.RuntimeSerialNumber);
            SelectionChanged?.Invoke(document, GetSelectedObjects(document));
        }
    }
}
