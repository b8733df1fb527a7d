namespace RadialMenu.Controls.Base.Rendering.PathBuilders
{
    /// <summary>
    /// What a path is built for. Drawing/DrawingPath are the Shape path, HitTestPath is the HitTest path.
    /// </summary>
    public enum PathUsage
    {
        Shape,
        HitTest,
        Mask,
        Drawing = Shape,
        DrawingPath = Shape,
        HitTestPath = HitTest
    }
}
