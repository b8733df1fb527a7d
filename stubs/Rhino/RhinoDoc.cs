// Stand-in for RhinoCommon's RhinoDoc (Rhino is not served here): open documents, the active one, their objects
// and Rhino's document and selection events. The host opens and closes documents.
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

namespace Rhino;

public sealed class DocumentEventArgs : EventArgs
{
    internal DocumentEventArgs(RhinoDoc? document) => Document = document;

    public RhinoDoc? Document { get; }
}

public sealed class RhinoDoc
{
    private static readonly List<RhinoDoc> _documents = new();
    private static uint _lastRuntimeSerialNumber;
    private static RhinoDoc? _activeDoc;

    private RhinoDoc()
    {
        RuntimeSerialNumber = ++_lastRuntimeSerialNumber;
        Objects = new ObjectTable(this);
    }

    public static event EventHandler<DocumentEventArgs>? ActiveDocumentChanged;
    public static event EventHandler<DocumentEventArgs>? CloseDocument;
    public static event EventHandler<RhinoObjectSelectionEventArgs>? SelectObjects;
    public static event EventHandler<RhinoObjectSelectionEventArgs>? DeselectObjects;
    public static event EventHandler<RhinoDeselectAllObjectsEventArgs>? DeselectAllObjects;

    public uint RuntimeSerialNumber { get; }

    public ObjectTable Objects { get; }

    /// <summary>The active document; setting another one raises ActiveDocumentChanged.</summary>
    public static RhinoDoc? ActiveDoc
    {
        get => _activeDoc;
        set
        {
            if (value == _activeDoc)
            {
                return;
            }

            _activeDoc = value;
            ActiveDocumentChanged?.Invoke(value, new DocumentEventArgs(value));
        }
    }

    public static RhinoDoc? FromRuntimeSerialNumber(uint runtimeSerialNumber)
        => _documents.Find(d => d.RuntimeSerialNumber == runtimeSerialNumber);

    /// <summary>Host: opens a new document and makes it the active one.</summary>
    public static RhinoDoc New()
    {
        RhinoDoc document = new RhinoDoc();
        _documents.Add(document);
        ActiveDoc = document;
        return document;
    }

    /// <summary>Host: raises CloseDocument, then closes the document; the last one left open becomes active.</summary>
    public void Close()
    {
        CloseDocument?.Invoke(this, new DocumentEventArgs(this));
        _documents.Remove(this);
        if (_activeDoc == this)
        {
            ActiveDoc = _documents.LastOrDefault();
        }
    }

    internal void RaiseSelection(RhinoObject[] objects, bool selected)
        => (selected ? SelectObjects : DeselectObjects)?.Invoke(this, new RhinoObjectSelectionEventArgs(this, objects, selected));

    internal void RaiseDeselectAll(int objectCount)
        => DeselectAllObjects?.Invoke(this, new RhinoDeselectAllObjectsEventArgs(this, objectCount));
}
