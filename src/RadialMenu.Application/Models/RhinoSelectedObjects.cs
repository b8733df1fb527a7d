using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace RadialMenu.Application.Models
{
    /// <summary>
    /// The objects selected in a Rhino document and their distinct object types (what the smart rules match).
    /// </summary>
    public sealed class RhinoSelectedObjects
    {
        public RhinoSelectedObjects(IEnumerable<RhinoObject> rhinoObjects)
        {
            Objects = rhinoObjects.ToList();
            // Distinct types in first-seen order. Example: two curves and a mesh give [Curve,
            // Mesh].
            ObjectTypes = Objects.Select(rhinoObject => rhinoObject.ObjectType).Distinct().ToList();
        }

        public IReadOnlyList<RhinoObject> Objects { get; }

        public IReadOnlyList<ObjectType> ObjectTypes { get; }
    }
}
