// Stand-in for RhinoCommon's Rhino.UI.RhinoEtoApp (Rhino is not served here): each document's main window is an
// Eto Form made on first ask (not shown); MainWindow is the active document's.
using System.Runtime.CompilerServices;
using Eto.Forms;

namespace Rhino.UI;

public static class RhinoEtoApp
{
    private static readonly ConditionalWeakTable<RhinoDoc, Window> _windows = new();

    public static Window? MainWindow => RhinoDoc.ActiveDoc is { } document ? MainWindowForDocument(document) : null;

    public static Window? MainWindowForDocument(RhinoDoc document) => _windows.GetValue(document, _ => new Form());
}
