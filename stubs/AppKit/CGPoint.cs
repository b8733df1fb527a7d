// Stand-in for CoreGraphics' CGPoint (macOS only, not available here): a screen point.
namespace CoreGraphics;

public readonly record struct CGPoint(double X, double Y);
