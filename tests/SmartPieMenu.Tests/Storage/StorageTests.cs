/*
 * Covers the storage layer against fresh temporary folders. It checks that settings defaults are
 * written on first load and that saved changes reach a new service, that snapshots are deep
 * copies, and that embedded demo backends read data but write nothing. It also checks menu and
 * icon round trips, smart rules choosing a configuration from object types, services that switch
 * between demo and file storage, and normalising of the trigger's button and modifier text. Demo
 * services are built by passing embedded backends, while the one-argument constructors use files
 * under the root.
 */
using Eto.Drawing;
using RadialMenu.Application.Models;
using RadialMenu.Application.Serialization.Services;
using RadialMenu.Application.Storage.Services;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Settings;
using Rhino.DocObjects;
using Xunit;

namespace SmartPieMenu.Tests.Storage;

public class StorageTests
{
    /// <summary>
    /// Creates a new uniquely named folder and returns its full path; these tests never delete it.
    /// </summary>
    private static string TempRoot() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

    private static MenuDataSettingsService DemoMenus(string root) =>
        new(root, new DemoEmbeddedStorageBackend(root), new DemoEmbeddedIconStorageBackend(root));

    /// <summary>
    /// Flattens each value's collections into their Items and keeps only the MenuItem entries.
    /// </summary>
    private static IEnumerable<MenuItem> Items(MenuContents menu) => menu.Values.SelectMany(s => s).SelectMany(s => s.Items).OfType<MenuItem>();

    [Fact]
    public void SettingsDefaultsAreWrittenAndSavedChangesSurviveANewService()
    {
        var root = TempRoot();
        var service = new AppSettingsService(root);
        // CloseMenuAfterCommand defaults to true, and the first Load writes settings.json.
        Assert.True(service.Load().General.CloseMenuAfterCommand);
        Assert.True(File.Exists(Path.Combine(root, "Settings", "settings.json")));

        var changed = service.GetSnapshot();
        changed.General.OpenMenuAtLastKnownPosition = true;
        changed.Shadow.OffsetX = 3f;
        changed.RadialMenuSettings.Theme.MenuItemHoverColor = Color.FromArgb(1, 2, 3, 4);
        service.Replace(changed);
        service.Save();

        var reloaded = new AppSettingsService(root).Load();
        Assert.True(reloaded.General.OpenMenuAtLastKnownPosition);
        // OffsetX was set through Shadow and is read back through RadialMenuSettings.Shadow, so
        // both paths lead to the same settings.
        Assert.Equal(3f, reloaded.RadialMenuSettings.Shadow.OffsetX);
        Assert.Equal(Color.FromArgb(1, 2, 3, 4), reloaded.RadialMenuSettings.Theme.MenuItemHoverColor);
        // Eto's FromArgb takes red, green, blue, then alpha, so alpha 04 comes first in the stored
        // text, followed by 01, 02 and 03.
        Assert.Contains("\"#04010203\"", File.ReadAllText(Path.Combine(root, "Settings", "settings.json")));
    }

    [Fact]
    public void SnapshotsAreDeepCopies()
    {
        var service = new AppSettingsService(TempRoot());
        var snapshot = service.GetSnapshot();
        // Edits to a snapshot, nested objects included, must not reach the copy held by the
        // service.
        snapshot.General.CloseMenuAfterCommand = false;
        snapshot.Shadow.Enabled = false;
        snapshot.RadialMenuSettings.Shape.CenterRadius = 1;

        var again = service.GetSnapshot();
        Assert.True(again.General.CloseMenuAfterCommand && again.Shadow.Enabled);
        Assert.NotEqual(1, again.RadialMenuSettings.Shape.CenterRadius);
    }

    [Fact]
    public void DemoStorageLoadsEmbeddedDataAndWritesNothing()
    {
        var root = TempRoot();
        var settings = new AppSettingsService(root, new DemoEmbeddedAppSettingsStorageBackend(root)).Load();
        Assert.Equal("Middle", settings.General.RhinoMenuLaunchMouseButton);

        var menus = DemoMenus(root);
        // Listing returns paths, hence GetFileName; the names are sorted before comparing.
        Assert.Equal(new[] { "Curves", "Default" }, menus.GetAvailableConfigsOnDisk().Select(Path.GetFileName).OrderBy(n => n));
        // Deserialize needs the radial menu settings as well as the JSON text.
        var menu = menus.Deserialize(menus.ReadFromDisk("Default"), settings.RadialMenuSettings);
        Assert.Contains(Items(menu), i => i.Contents.RhinoCommand.LeftMacro?.Script == "_Line");
        Assert.Contains(Items(menu), i => i.Contents.MenuIcon != null);
        Assert.Contains(Items(menus.Deserialize(menus.ReadFromDisk("Curves"), settings.RadialMenuSettings)),
            i => i.Contents.RhinoCommand.LeftMacro?.Script == "_Curve");

        var rules = new SmartRulesSettingsService(root, new DemoEmbeddedSmartRulesStorageBackend(root)).Load();
        // The demo rules send a curve-only selection to the Curves configuration.
        Assert.Equal("Curves", new SmartConfigRulesEngine(rules).GetConfigName(new[] { ObjectType.Curve }));

        menus.WriteToDisk("Default", "{}");
        // Writing through the demo backends does nothing, so the root stays empty.
        Assert.Empty(Directory.EnumerateFileSystemEntries(root));
    }

    [Fact]
    public void MenuHierarchyRoundTripsWithLinksGeometryAndMacros()
    {
        var root = TempRoot();
        var settings = new RadialMenu.Controls.RadialMenu.Models.Settings.RadialMenuSettings();
        var demo = DemoMenus(root);
        var original = demo.Deserialize(demo.ReadFromDisk("Default"), settings);

        var files = new MenuDataSettingsService(root);
        // Serializes the demo menu to files under the root; reading it back must keep the same
        // keys, the one submenu's parent and level, and each item's ID, angles and macros in the
        // same order.
        files.WriteToDisk("Default", files.Serialize(original, "Default"));
        var copy = files.Deserialize(files.ReadFromDisk("Default"), settings);

        Assert.Equal(original.Keys.OrderBy(k => k), copy.Keys.OrderBy(k => k));
        var parent = Items(copy).Single(i => i.Child != null);
        var submenu = Assert.IsType<Submenu>(parent.Child);
        Assert.Same(parent, submenu.Parent);
        Assert.Equal(1, submenu.Level);
        Assert.Equal(Items(original).Select(i => (i.ID, i.Geometry.StartAngle, i.Geometry.EndAngle, i.Contents.RhinoCommand.LeftMacro?.Script, i.Contents.RhinoCommand.RightMacro?.Script)),
            Items(copy).Select(i => (i.ID, i.Geometry.StartAngle, i.Geometry.EndAngle, i.Contents.RhinoCommand.LeftMacro?.Script, i.Contents.RhinoCommand.RightMacro?.Script)));
    }

    [Fact]
    public void IconsSaveLoadAndOrphansAreCleanedUp()
    {
        var files = new MenuDataSettingsService(TempRoot());
        var kept = Guid.NewGuid();
        var orphan = Guid.NewGuid();
        var icon = new Icon(new[] { new IconFrame(1f, new Bitmap(new Size(8, 8), PixelFormat.Format32bppRgba)) });
        // The same icon is saved under two IDs; its 8x8 frame size must survive the round trip.
        files.SaveIcon("Default", kept, icon);
        files.SaveIcon("Default", orphan, icon);

        Assert.Equal(new Size(8, 8), files.LoadIcon("Default", kept)!.Frames.Single().PixelSize);
        // Cleanup deletes icons whose IDs are not in the kept set and returns how many it removed.
        Assert.Equal(1, files.CleanupOrphanedIcons("Default", new HashSet<Guid> { kept }));
        Assert.Null(files.LoadIcon("Default", orphan));
        Assert.Single(files.GetAllIconFiles("Default"));
    }

    [Fact]
    public void SmartRulesRoundTripAndChooseTheirConfig()
    {
        var root = TempRoot();
        // Rules are tried in order: Surfaces takes selections whose types are all Surface or Brep,
        // and a null entry matches an empty selection; anything else falls back to Default.
        var engine = new SmartConfigRulesEngine(new ISmartConfigRule[]
        {
            new SmartConfigRule("Surfaces", new ObjectType?[] { ObjectType.Surface, ObjectType.Brep }),
            new SmartConfigRule("Nothing", new ObjectType?[] { null }),
        });
        new SmartRulesSettingsService(root).Save(engine);

        var loaded = new SmartConfigRulesEngine(new SmartRulesSettingsService(root).Load());
        Assert.Equal(new[] { "Surfaces", "Nothing" }, loaded.GetRules().Select(r => r.ConfigName));
        Assert.Equal("Surfaces", loaded.GetConfigName(new[] { ObjectType.Brep, ObjectType.Surface }));
        Assert.Equal("Nothing", loaded.GetConfigName(Array.Empty<ObjectType>()));
        Assert.Equal("Default", loaded.GetConfigName(new[] { ObjectType.Surface, ObjectType.Curve }));
    }

    [Fact]
    public void SwitchingServicesFollowTheStorageMode()
    {
        var root = TempRoot();
        // One factory per mode; the service starts in Demo.
        var settings = new SwitchingAppSettingsService(
            () => new AppSettingsService(root, new DemoEmbeddedAppSettingsStorageBackend(root)),
            () => new AppSettingsService(root),
            RuntimeStorageMode.Demo);
        Assert.Equal("Middle", settings.Load().General.RhinoMenuLaunchMouseButton);
        // The demo load wrote nothing, so no Settings folder exists.
        Assert.False(Directory.Exists(Path.Combine(root, "Settings")));

        // After the switch the file-backed service is used; its defaults have no trigger button
        // and are written to settings.json.
        settings.SetStorageMode(RuntimeStorageMode.FileSystem);
        Assert.Equal("", settings.Load().General.RhinoMenuLaunchMouseButton);
        Assert.True(File.Exists(Path.Combine(root, "Settings", "settings.json")));
    }

    [Fact]
    public void DefaultConfigCannotBeDeleted()
    {
        var files = new MenuDataSettingsService(TempRoot());
        files.CreateConfigDirectory("Other");
        files.DeleteConfigDirectory("Other");
        // Other configurations can be created and deleted, but deleting Default throws
        // InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => files.DeleteConfigDirectory("Default"));
    }

    /// <summary>
    /// Normalising ignores case and spaces, drops unknown names and duplicates, and writes the
    /// known ones in a fixed order, Shift before Command and Control before Alt, whatever the input
    /// order.
    /// </summary>
    [Theory]
    [InlineData("command + SHIFT+bogus+shift", "Shift+Command")]
    [InlineData(" alt+Control ", "Control+Alt")]
    [InlineData("", "")]
    public void ModifierKeysAreNormalised(string text, string expected) =>
        Assert.Equal(expected, RhinoMenuLaunchTriggerOptions.NormalizeModifierKeys(text));

    [Fact]
    public void TriggerNeedsAButtonAndAModifierForLeftOrRight()
    {
        // Known button names are brought to their stored case, and unknown ones become empty.
        Assert.Equal("Button4", RhinoMenuLaunchTriggerOptions.NormalizeMouseButton("button4"));
        Assert.Equal("", RhinoMenuLaunchTriggerOptions.NormalizeMouseButton("Wheel"));
        // Middle with no modifier and Right with Alt are accepted; Left with no modifier and an
        // empty button are refused.
        Assert.True(RhinoMenuLaunchTriggerOptions.IsAcceptedTriggerConfiguration("Middle", ""));
        Assert.True(RhinoMenuLaunchTriggerOptions.IsAcceptedTriggerConfiguration("Right", "Alt"));
        Assert.False(RhinoMenuLaunchTriggerOptions.IsAcceptedTriggerConfiguration("Left", ""));
        Assert.False(RhinoMenuLaunchTriggerOptions.IsAcceptedTriggerConfiguration("", "Shift"));
    }
}
