// Stand-in for RhinoCommon's Rhino.DocObjects.Tables.ObjectTable (Rhino is not served here): a document's objects;
// selecting and deselecting raise Rhino's selection events. The host adds objects of a given type.
using Rhino.DocObjects;

namespace Rhino.DocObjects.Tables;

public sealed class ObjectTable
{
    private readonly RhinoDoc _document;
    private readonly List<RhinoObject> _objects = new();

    internal ObjectTable(RhinoDoc document) => _document = document;

    /// <summary>Host: adds a new, unselected object of that type.</summary>
    public RhinoObject Add(ObjectType objectType)
    {
        RhinoObject rhinoObject = new RhinoObject(objectType);
        _objects.Add(rhinoObject);
        return rhinoObject;
    }

    /// <summary>Selects the objects, raising SelectObjects once with those that were not selected; returns their count.</summary>
    public int Select(IEnumerable<Guid> objectIds) => SetSelected(objectIds, true);

    /// <summary>Deselects the objects, raising DeselectObjects once with those that were selected; returns their count.</summary>
    public int Deselect(IEnumerable<Guid> objectIds) => SetSelected(objectIds, false);

    /// <summary>Deselects every object and raises DeselectAllObjects; returns how many were selected.</summary>
    public int UnselectAll()
    {
        RhinoObject[] selected = _objects.Where(o => o.Selected).ToArray();
        foreach (RhinoObject rhinoObject in selected)
        {
            rhinoObject.Selected = false;
        }

        _document.RaiseDeselectAll(selected.Length);
        return selected.Length;
    }

    public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips)
        => _objects.Where(o => o.Selected
            && (includeLights || o.ObjectType != ObjectType.Light)
            && (includeGrips || o.ObjectType != ObjectType.Grip)).ToArray();

    private int SetSelected(IEnumerable<Guid> objectIds, bool selected)
    {
        HashSet<Guid> ids = objectIds.ToHashSet();
        RhinoObject[] changed = _objects.Where(o => ids.Contains(o.Id) && o.Selected != selected).ToArray();
        foreach (RhinoObject rhinoObject in changed)
        {
            rhinoObject.Selected = selected;
        }

        if (changed.Length > 0)
        {
            _document.RaiseSelection(changed, selected);
        }

        return changed.Length;
    }
}
