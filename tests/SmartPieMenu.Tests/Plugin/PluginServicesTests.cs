/*
 * Tests the plug-in's services without loading the plug-in. It covers the storage coordinator
 * moving from embedded demo data to files in the root once a trial starts, and the launch
 * controller that toggles the menu and swallows the matching press. It also covers the selection
 * tracker reporting selections per document, and the matcher that compares a press with the
 * configured button and modifiers. Each test has its own temporary root, and Dispose closes the
 * created documents, resets the desktop and deletes the root.
 */
using Eto.Drawing;
using Eto.Forms;
using RadialMenu.Application.Licensing;
using RadialMenu.Settings;
using Rhino;
using Rhino.DocObjects;
using RhinoPlugin.Plugin;
using RhinoPlugin.Plugin.Services;
using Xunit;

namespace SmartPieMenu.Tests.Plugin;

public sealed class PluginServicesTests : IDisposable
{
    private readonly string _root = Path.Combine(Path.GetTempPath(), "spm-plug-" + Guid.NewGuid().ToString("N"));
    private readonly List<RhinoDoc> _documents = new();

    public void Dispose()
    {
        _documents.ForEach(d => d.Close());
        Desktop.Reset();
        if (Directory.Exists(_root)) Directory.Delete(_root, true);
    }

    private PluginRuntimeStorageCoordinator NewCoordinator()
    {
        // Returns an initialized coordinator; before any trial the root has no license, so it
        // starts on the embedded demo data.
        var coordinator = new PluginRuntimeStorageCoordinator(_root);
        coordinator.Initialize();
        return coordinator;
    }

    [Fact]
    public async Task NewRoot_StartsInDemo_ThenTrialSwitchesOnceToTheRootFiles()
    {
        var coordinator = NewCoordinator();
        var services = coordinator.CreateViewModelDependencySet();
        Assert.Equal("Middle", coordinator.GetCurrentGeneralSettings().RhinoMenuLaunchMouseButton);
        // Demo mode serves the embedded Curves and Default configurations; Order sorts them so
        // listing order does not matter.
        Assert.Equal(new[] { "Curves", "Default" }, services.MenuDataSettingsService.GetAvailableConfigsOnDisk().Order());
        var demoMenu = services.MenuDataSettingsService.ReadFromDisk("Default");
        // Nothing has changed yet, so no switch is reported.
        Assert.False(coordinator.SynchronizeIfNeeded());

        Assert.True((await ApplicationLicenseManagerFactory.Create(_root).StartTrialAsync()).Succeeded);
        // The first call after the trial switches to the file system and returns true; the second
        // finds nothing new.
        Assert.True(coordinator.SynchronizeIfNeeded());
        Assert.False(coordinator.SynchronizeIfNeeded());

        // The services object created before the switch now reads the root's files: only Default
        // exists, and the default settings name no trigger button.
        Assert.Equal(new[] { "Default" }, services.MenuDataSettingsService.GetAvailableConfigsOnDisk());
        Assert.Equal("", coordinator.GetCurrentGeneralSettings().RhinoMenuLaunchMouseButton);
        Assert.True(File.Exists(Path.Combine(_root, "Settings", "settings.json")));
        // Demo menu text written through the switched service lands unchanged in
        // MenuData/Default/menu-hierarchy.json and reads back equal.
        services.MenuDataSettingsService.WriteToDisk("Default", demoMenu);
        Assert.Equal(demoMenu, File.ReadAllText(Path.Combine(_root, "MenuData", "Default", "menu-hierarchy.json")));
        Assert.Equal(demoMenu, services.MenuDataSettingsService.ReadFromDisk("Default"));
    }

    [Fact]
    public void ConfiguredPress_TogglesAndIsConsumed_OtherPressesAndCapturingDoNot()
    {
        var toggles = 0;
        var windowPresses = 0;
        // The controller reads settings through the coordinator's method; in demo mode the trigger
        // is a plain Middle press.
        using var controller = new RhinoMenuLaunchInputController(NewCoordinator().GetCurrentGeneralSettings, () => toggles++);
        controller.Start();
        var window = new Form { Location = new Point(0, 0), Size = new Size(200, 200) };
        window.MouseDown += (_, _) => windowPresses++;
        window.Show();

        // Both matching presses toggle, inside and outside the window, and neither reaches the
        // window's MouseDown, so a matching press is consumed.
        Desktop.Press(new PointF(50, 50), MouseButtons.Middle, Keys.None);
        Desktop.Press(new PointF(800, 600), MouseButtons.Middle, Keys.None);
        Assert.Equal((2, 0), (toggles, windowPresses));

        // Shift+Middle and Primary do not match and reach the window; once capture is active, even
        // a plain Middle press passes through, giving three window presses and no new toggle.
        Desktop.Press(new PointF(50, 50), MouseButtons.Middle, Keys.Shift);
        Desktop.Press(new PointF(50, 50), MouseButtons.Primary, Keys.None);
        controller.SetCaptureActive(true);
        Desktop.Press(new PointF(50, 50), MouseButtons.Middle, Keys.None);
        Assert.Equal((2, 3), (toggles, windowPresses));
    }

    [Fact]
    public void SelectingObjects_RaisesSelectionChangedWithTheirTypes_PerDocument()
    {
        using var tracker = new RhinoSelectionTracker();
        var seen = new List<(uint, ObjectType[])>();
        // Records each event's document serial number and its selected object types.
        tracker.SelectionChanged += (document, selected) => seen.Add((document.RuntimeSerialNumber, selected.ObjectTypes.ToArray()));
        tracker.Start();
        var other = RhinoDoc.New();
        var document = RhinoDoc.New();
        _documents.AddRange(new[] { other, document });
        var curve = document.Objects.Add(ObjectType.Curve);
        var surface = document.Objects.Add(ObjectType.Surface);

        // Each change raises one event: one after both objects are selected and one after the
        // surface is deselected.
        document.Objects.Select(new[] { curve.Id, surface.Id });
        document.Objects.Deselect(new[] { surface.Id });
        Assert.Equal(new[] { (document.RuntimeSerialNumber, new[] { ObjectType.Curve, ObjectType.Surface }), (document.RuntimeSerialNumber, new[] { ObjectType.Curve }) }, seen);
        Assert.Equal(new[] { curve }, tracker.GetSelectedObjects(document).Objects);
        // Selections are kept per document, so the other document reports none.
        Assert.Empty(tracker.GetSelectedObjects(other).Objects);

        document.Objects.UnselectAll();
        // Clearing the selection raises an event with no types.
        Assert.Empty(seen[^1].Item2);
    }

    /// <summary>
    /// Cases: an exact match, an extra Control, a Shift+Control trigger pressed with Shift only, a
    /// different button, an empty button, and Left with no modifier, which is refused even when
    /// pressed exactly.
    /// </summary>
    [Theory]
    [InlineData("Middle", "Shift", "Middle", true, false, true)]
    [InlineData("Middle", "Shift", "Middle", true, true, false)]
    [InlineData("Middle", "Shift+Control", "Middle", true, false, false)]
    [InlineData("Middle", "Shift", "Right", true, false, false)]
    [InlineData("", "", "Left", false, false, false)]
    [InlineData("Left", "", "Left", false, false, false)]
    public void Matcher_NeedsTheButtonAndExactlyTheModifiers_OfAnAcceptedTrigger(
        string button, string modifiers, string pressed, bool shift, bool control, bool expected)
    {
        var settings = new GeneralSettings { RhinoMenuLaunchMouseButton = button, RhinoMenuLaunchModifierKeys = modifiers };
        Assert.Equal(expected, RhinoMenuLaunchTriggerMatcher.IsMatch(settings, pressed, new RhinoMenuLaunchModifierState { Shift = shift, Control = control }));
    }
}
