// Stand-in for RhinoCommon's Rhino.DocObjects.ObjectType (Rhino is not served here): the flags keep Rhino's values.
namespace Rhino.DocObjects;

[Flags]
public enum ObjectType : uint
{
    None = 0,
    Point = 1,
    PointSet = 2,
    Curve = 4,
    Surface = 8,
    Brep = 16,
    Mesh = 32,
    Light = 256,
    Annotation = 512,
    InstanceReference = 4096,
    TextDot = 8192,
    Grip = 16384,
    Hatch = 65536,
    SubD = 262144,
    Extrusion = 1073741824,
    AnyObject = 4294967295
}
