// Stand-in for RhinoCommon's Rhino.DocObjects (Rhino is not served here): document objects and the arguments of
// Rhino's selection events.
namespace Rhino.DocObjects;

public class RhinoObject
{
    internal RhinoObject(ObjectType objectType) => ObjectType = objectType;

    public Guid Id { get; } = Guid.NewGuid();

    public ObjectType ObjectType { get; }

    internal bool Selected { get; set; }
}

public sealed class RhinoObjectSelectionEventArgs : EventArgs
{
    internal RhinoObjectSelectionEventArgs(RhinoDoc document, RhinoObject[] rhinoObjects, bool selected)
    {
        Document = document;
        RhinoObjects = rhinoObjects;
        Selected = selected;
    }

    public RhinoDoc Document { get; }

    /// <summary>The objects whose selection state changed.</summary>
    public RhinoObject[] RhinoObjects { get; }

    public bool Selected { get; }
}

public sealed class RhinoDeselectAllObjectsEventArgs : EventArgs
{
    internal RhinoDeselectAllObjectsEventArgs(RhinoDoc document, int objectCount)
    {
        Document = document;
        ObjectCount = objectCount;
    }

    public RhinoDoc Document { get; }

    public int ObjectCount { get; }
}
