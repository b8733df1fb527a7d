/*
 * Drives the loaded plug-in end to end: PlugIn.Load against a temporary settings root, Command.Run
 * of SmartPieMenu, simulated mouse moves and presses on the Desktop, and pixel sampling of a
 * screen capture to tell which rings of the radial menu are drawn. Tests that need licensed
 * storage call StartTrial before Start, so the plug-in sees the trial as it loads. One test starts
 * the trial afterwards to check that the launch trigger reloads a menu already created. Macros run
 * by items are observed through RhinoApp.MenuScripts. Dispose shuts the plug-in down, closes the
 * documents, resets the desktop and the script log, and removes the root.
 */
using Eto.Drawing;
using Eto.Forms;
using RadialMenu.Application.Licensing;
using RadialMenu.Application.Serialization.Services;
using RadialMenu.Application.Storage.Services;
using RadialMenu.Application.View;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.PlugIns;
using RhinoPlugin.Plugin;
using Xunit;

namespace SmartPieMenu.Tests.Plugin;

// The plug-in as the host loads it: commands, the desktop's mouse and Rhino's documents.
public sealed class PluginHostTests : IDisposable
{
    /// <summary>
    /// Fixed point where menus are opened; At() measures item positions around it, so the menu must
    /// be centred here.
    /// </summary>
    private static readonly PointF Cursor = new(720, 450);
    private readonly string _root = Path.Combine(Path.GetTempPath(), "spm-host-" + Guid.NewGuid().ToString("N"));
    private readonly List<RhinoDoc> _documents = new();
    /// <summary>
    /// Kept so Dispose can shut it down; a test that shuts it down itself sets it to null so
    /// Dispose skips it.
    /// </summary>
    private PlugIn? _plugIn;

    public void Dispose()
    {
        _plugIn?.Shutdown();
        _documents.ForEach(d => d.Close());
        Desktop.Reset();
        RhinoApp.MenuScripts.Clear();
        if (Directory.Exists(_root)) Directory.Delete(_root, true);
    }

    private RhinoDoc Start()
    {
        // Loads the plug-in with _root as its settings folder, then opens a document, since each
        // document gets its own menu.
        _plugIn = PlugIn.Load(typeof(RhinoRadialMenuGpuPlugin), _root);
        return NewDocument();
    }

    private RhinoDoc NewDocument()
    {
        _documents.Add(RhinoDoc.New());
        return _documents[^1];
    }

    // Starts the trial in the settings folder; with the demo's settings and Default menu written there, the menu reopening where it was.
    private async Task StartTrial(bool demoFilesAtLastKnownPosition)
    {
        Assert.True((await ApplicationLicenseManagerFactory.Create(_root).StartTrialAsync()).Succeeded);
        if (!demoFilesAtLastKnownPosition) return;
        // Loads the embedded demo settings, turns on OpenMenuAtLastKnownPosition, and saves the
        // result as the root's own settings file.
        var changed = new AppSettingsService(_root, new DemoEmbeddedAppSettingsStorageBackend(_root)).Load();
        changed.General.OpenMenuAtLastKnownPosition = true;
        var settings = new AppSettingsService(_root);
        settings.Replace(changed);
        settings.Save();
        var demoMenus = new MenuDataSettingsService(_root, new DemoEmbeddedStorageBackend(_root), new DemoEmbeddedIconStorageBackend(_root));
        // Copies the demo's Default hierarchy into the root; without it the trial root has
        // settings but no menu file.
        new MenuDataSettingsService(_root).WriteToDisk("Default", demoMenus.ReadFromDisk("Default"));
    }

    /// <summary>
    /// SingleOrDefault throws when more than one menu window is open, so the test with several
    /// documents lists the windows directly.
    /// </summary>
    private static RadialMenuForm? Menu => Desktop.Windows.OfType<RadialMenuForm>().SingleOrDefault();

    /// <summary>
    /// Centre from the window's location plus half its size; for example, a window 440 pixels wide
    /// at X 500 has its centre at X 720.
    /// </summary>
    private static PointF MenuCenter(RadialMenuForm form) => new(form.Location.X + form.Width / 2f, form.Location.Y + form.Height / 2f);

    // A point of the menu around the cursor: angle in degrees clockwise from the right, radius in pixels.
    private static PointF At(double degrees, double radius) =>
        new((float)(Cursor.X + radius * Math.Cos(degrees * Math.PI / 180)), (float)(Cursor.Y + radius * Math.Sin(degrees * Math.PI / 180)));

    /// <summary>
    /// Compares the pixel at p with the one at (2, 2), taken as the background, so the check
    /// assumes nothing is drawn in the screen corner.
    /// </summary>
    private static bool Painted(PointF p)
    {
        using var screen = Desktop.Capture();
        return screen.GetPixel((int)p.X, (int)p.Y) != screen.GetPixel(2, 2);
    }

    private static void OpenAtCursor()
    {
        Desktop.MoveMouse(Cursor);
        // The command returns Result.Nothing; the 400 ms loop lets the window show and paint
        // before anything is sampled.
        Assert.Equal(Result.Nothing, Command.Run("SmartPieMenu"));
        Desktop.RunUiLoop(400);
    }

    private static void Click(PointF p, MouseButtons button = MouseButtons.Primary)
    {
        Desktop.MoveMouse(p);
        // A short loop after the move lets hover handling see the pointer before the press
        // arrives.
        Desktop.RunUiLoop(50);
        Desktop.Press(p, button, Keys.None);
        Desktop.Release(p, button, Keys.None);
    }

    [Fact]
    public void CommandShowsTheDefaultMenuAtTheCursorAndTogglesIt()
    {
        Start();
        OpenAtCursor();
        Assert.Equal(Cursor, MenuCenter(Menu!));
        // Radius 115 falls in the first ring of items and 223 in the submenu ring; with no submenu
        // open, only the centre and the first ring are drawn.
        Assert.True(Painted(At(30, 115)) && Painted(Cursor));
        Assert.False(Painted(At(30, 223)));

        // A second run hides the open menu; the run after the move reopens it under the new mouse
        // position.
        Command.Run("SmartPieMenu");
        Assert.Null(Menu);
        Desktop.MoveMouse(new PointF(500, 400));
        Command.Run("SmartPieMenu");
        Assert.Equal(new PointF(500, 400), MenuCenter(Menu!));
    }

    [Fact]
    public async Task WithOpenMenuAtLastKnownPositionTheMenuReopensWhereItWas()
    {
        await StartTrial(demoFilesAtLastKnownPosition: true);
        Start();
        OpenAtCursor();
        Command.Run("SmartPieMenu");
        Desktop.MoveMouse(new PointF(300, 300));
        Command.Run("SmartPieMenu");
        // With OpenMenuAtLastKnownPosition set, the menu ignores the move to (300, 300) and
        // returns to where it was last shown.
        Assert.Equal(Cursor, MenuCenter(Menu!));
    }

    [Fact]
    public async Task AConfigurationWithNoMenuFileShowsOnlyTheCentralCircle()
    {
        await StartTrial(demoFilesAtLastKnownPosition: false);
        Start();
        OpenAtCursor();
        Assert.True(Painted(Cursor));
        // The trial root has no Default menu file, so only the centre is drawn; clicks with each
        // button must run no macro, and the later command run finding the menu open shows the
        // clicks did not close it.
        Assert.False(Painted(At(30, 115)));
        foreach (var button in new[] { MouseButtons.Primary, MouseButtons.Alternate, MouseButtons.Middle })
        {
            Click(Cursor, button);
            Click(At(30, 115), button);
        }

        Command.Run("SmartPieMenu");
        Assert.Null(Menu);
        OpenAtCursor();
        Assert.True(Painted(Cursor));
        Assert.Empty(RhinoApp.MenuScripts);
    }

    [Fact]
    public void HoveringAnItemWithASubmenuOpensIt()
    {
        Start();
        OpenAtCursor();
        // The item at 150 degrees has a submenu; 500 ms of hovering opens it and draws the outer
        // ring at 135 degrees.
        Desktop.MoveMouse(At(150, 115));
        Desktop.RunUiLoop(500);
        Assert.True(Painted(At(135, 223)));
    }

    [Fact]
    public void ClickingAnItemRunsItsMacroForTheButtonAndHidesTheMenu()
    {
        Start();
        OpenAtCursor();
        // The primary click runs the item's left macro, _Line, and closes the menu; the Alternate
        // click on the reopened menu adds its right macro, _Polyline.
        Click(At(30, 115));
        Assert.Null(Menu);

        OpenAtCursor();
        Click(At(30, 115), MouseButtons.Alternate);
        Assert.Equal(new[] { "_Line", "_Polyline" }, RhinoApp.MenuScripts);
    }

    [Fact]
    public void AnItemWithAnEmptyMacroRunsNothing()
    {
        Start();
        OpenAtCursor();
        // The item at 270 degrees has an empty right macro, so clicking it runs nothing and the
        // menu stays open.
        Click(At(270, 115), MouseButtons.Alternate);
        Assert.Empty(RhinoApp.MenuScripts);
        Assert.NotNull(Menu);
    }

    [Theory]
    [InlineData(new[] { ObjectType.Curve }, "_Curve")]
    [InlineData(new[] { ObjectType.Curve, ObjectType.Surface }, "_Line")]
    public void TheSelectionChoosesTheMenuConfiguration(ObjectType[] types, string macroAt30Degrees)
    {
        var document = Start();
        // Adds one object per type and selects them all; a curve-only selection picks the Curves
        // configuration, whose item at 30 degrees runs _Curve, while the mixed selection falls
        // back to Default.
        document.Objects.Select(types.Select(type => document.Objects.Add(type).Id));
        OpenAtCursor();
        Click(At(30, 115));
        Assert.Equal(new[] { macroAt30Degrees }, RhinoApp.MenuScripts);
    }

    [Fact]
    public async Task TheConfiguredLaunchTriggerTogglesTheMenu()
    {
        await StartTrial(demoFilesAtLastKnownPosition: true);
        Start();
        // The demo settings' trigger is a plain Middle press, which opens the menu at the cursor
        // without running the command.
        Desktop.Press(Cursor, MouseButtons.Middle, Keys.None);
        Desktop.Release(Cursor, MouseButtons.Middle, Keys.None);
        Assert.Equal(Cursor, MenuCenter(Menu!));
        Desktop.RunUiLoop(400);

        // With Shift held, the modifiers differ from the trigger, so the menu stays; the plain
        // Middle click that follows closes it.
        Desktop.Press(Cursor, MouseButtons.Middle, Keys.Shift);
        Assert.NotNull(Menu);
        Click(Cursor, MouseButtons.Middle);
        Assert.Null(Menu);

        // The menu reopens at its last place under the trigger's press, which stays another application's press.
        Click(At(30, 115), MouseButtons.Middle);
        Assert.Equal(Cursor, MenuCenter(Menu!));
        // The press reopened the menu instead of reaching the item at 30 degrees, so no macro ran.
        Assert.Empty(RhinoApp.MenuScripts);
    }

    [Fact]
    public async Task ALicenceChangeSeenByTheLaunchTriggerReloadsTheMenuAlreadyCreated()
    {
        Start();
        OpenAtCursor();
        Command.Run("SmartPieMenu");
        // The trial starts after the menu exists, so the plug-in must notice the licence change
        // without being reloaded.
        await StartTrial(demoFilesAtLastKnownPosition: false);
        Click(Cursor, MouseButtons.Middle);
        Assert.Null(Menu); // the trial's settings name no trigger

        OpenAtCursor();
        Assert.True(Painted(Cursor));
        // The reloaded menu reads the trial root, which has no menu file, so only the centre is
        // drawn.
        Assert.False(Painted(At(30, 115)));
    }

    [Fact]
    public void EachDocumentHasItsOwnMenuAndShutdownClosesThem()
    {
        Start();
        OpenAtCursor();
        var first = Menu!;
        // A second document gets its own menu while the first stays open, which makes two windows.
        NewDocument();
        Command.Run("SmartPieMenu");
        var menus = Desktop.Windows.OfType<RadialMenuForm>().ToList();
        Assert.Equal(2, menus.Count);
        Assert.Contains(first, menus);

        // Shutdown closes every menu window and unhooks the trigger, so a later Middle press opens
        // nothing; clearing _plugIn keeps Dispose from shutting down twice.
        _plugIn!.Shutdown();
        _plugIn = null;
        Assert.Empty(Desktop.Windows);
        Desktop.Press(Cursor, MouseButtons.Middle, Keys.None);
        Assert.Empty(Desktop.Windows);
    }
}
