using Eto.Drawing;
using Eto.Forms;
using RadialMenu.Application.Serialization.Services;
using RadialMenu.Application.Storage.Services;
using RadialMenu.Controls.Base.Rendering;
using RadialMenu.Controls.Base.Rendering.Renderers;
using RadialMenu.Controls.RadialMenu;
using RadialMenu.Controls.RadialMenu.Models;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
using RadialMenu.Controls.RadialMenu.Models.Settings;
using SkiaSharp;
using Xunit;

namespace SmartPieMenu.Tests.Controls;

/// <summary>The demo `Default` menu in a 600 x 600 form at (100, 100): its center is (400, 400) on the screen.</summary>
public class RadialMenuControlTests
{
    private const float Cx = 400, Cy = 400;
    private static readonly string Root = Path.GetTempPath();

    private static RadialMenuSettings DemoSettings() =>
        new AppSettingsService(Root, new DemoEmbeddedAppSettingsStorageBackend(Root)).Load().RadialMenuSettings;

    private static MenuContents DefaultMenu(RadialMenuSettings settings)
    {
        var service = new MenuDataSettingsService(Root, new DemoEmbeddedStorageBackend(Root), new DemoEmbeddedIconStorageBackend(Root));
        return service.Deserialize(service.ReadFromDisk("Default"), settings);
    }

    /// <summary>
    /// Desktop.Reset clears windows left by earlier tests on the process-wide desktop; setUp runs
    /// before mouse events are enabled and the form is shown, and the closing Tick lets opening
    /// animations finish before anything is measured.
    /// </summary>
    private static RadialMenuControl Show(Action<RadialMenuControl> setUp)
    {
        Desktop.Reset();
        var control = new RadialMenuControl();
        setUp(control);
        control.EnableMouseEvents();
        new Form { Location = new Point(100, 100), Size = new Size(600, 600), Content = control }.Show();
        Tick(control);
        return control;
    }

    private static RadialMenuControl ShowDemo(RadialMenuSettings settings) => Show(c =>
    {
        c.SetRadialMenuSettings(settings);
        c.SetMenuContents(DefaultMenu(settings));
    });

    private static void Tick(RadialMenuControl control)
    {
        // t runs 0, 16, …, 384: 25 steps of 16 ms, 400 ms in all.
        for (int t = 0; t < 400; t += 16) control.Invalidate(16f);
    }

    /// <summary>The screen point at that angle (clockwise from the right) and distance from the menu's center.</summary>
    private static PointF At(double degrees, float radius) =>
        new(Cx + radius * (float)Math.Cos(degrees * Math.PI / 180), Cy + radius * (float)Math.Sin(degrees * Math.PI / 180));

    /// <summary>
    /// Null for anything that is not a MenuItem, such as the central circle or no element.
    /// </summary>
    private static char? Label(IElement? element) => (element as MenuItem)?.Contents.Label;

    /// <summary>The pixel at p shows a fill of that colour and opacity (0 to 255) over the bare screen.</summary>
    private static void AssertShows(Color fill, int opacity, PointF p)
    {
        using var screen = Desktop.Capture();
        // (5, 5) lies outside the form at (100, 100), so it shows the bare screen.
        var (bare, pixel, a) = (screen.GetPixel(5, 5), screen.GetPixel((int)p.X, (int)p.Y), opacity / 255f);
        // Each channel must be within 8 of under + (over − under) × opacity/255; with opacity 0
        // that is the bare colour, and with bare 0, fill 200 and opacity 128 it is about 100.
        bool Near(byte actual, byte under, int over) => Math.Abs(actual - (under + (over - under) * a)) <= 8;
        Assert.True(Near(pixel.Red, bare.Red, fill.Rb) && Near(pixel.Green, bare.Green, fill.Gb) && Near(pixel.Blue, bare.Blue, fill.Bb),
            $"{pixel} at {p} is not {fill} at opacity {opacity} over {bare}");
    }

    [Fact]
    public void RootRingShowsItsItemsAroundTheCentralCircle()
    {
        var settings = DemoSettings();
        ShowDemo(settings);

        // 30° at radius 115 is inside item L on ring 0, which spans radius 70 to 160, so radius
        // 200 lies beyond the ring.
        AssertShows(settings.Theme.MenuItemNormalColor, settings.Animation.MenuItemDefaultOpacity, At(30, 115));
        AssertShows(settings.Theme.CentralCircleColor, settings.Theme.CentralCircleOpacity, new PointF(Cx, Cy));
        AssertShows(Colors.Black, 0, new PointF(Cx + 115, Cy)); // the gap between the first and the last item
        AssertShows(Colors.Black, 0, At(30, 200)); // no submenu open
    }

    [Fact]
    public void HoveringAnItemRaisesEnterAndRepaintsItInTheHoverColour()
    {
        var settings = DemoSettings();
        var control = ShowDemo(settings);
        var entered = new List<char?>();
        control.OnMenuItemEnter += (s, e) => entered.Add(Label(e.Destination.segment));

        // 90° is straight below the centre, inside item C; the enter event must fire once, though
        // Tick repaints many times.
        Desktop.MoveMouse(At(90, 115));
        Tick(control);

        Assert.Equal(new char?[] { 'C' }, entered);
        AssertShows(settings.Theme.MenuItemHoverColor, settings.Animation.MenuItemMaxOpacity, At(90, 115));
    }

    [Fact]
    public void AnItemWithAChildOpensItsSubmenuOnTheNextRingAndLeavingItClosesIt()
    {
        var settings = DemoSettings();
        var control = ShowDemo(settings);

        // 150° falls in an item with a child; At(135, 223) lies past ring 0's outer edge of 160,
        // where the child is drawn, and is bare again once the pointer moves to C.
        Desktop.MoveMouse(At(150, 115));
        Tick(control);
        var box = Assert.IsType<MenuItem>(control.CurrentHoveredElement);
        Assert.True(box.Child.IsOpen);
        AssertShows(settings.Theme.MenuItemNormalColor, settings.Animation.MenuItemDefaultOpacity, At(135, 223));

        Desktop.MoveMouse(At(90, 115));
        Tick(control);
        Assert.False(box.Child.IsOpen);
        AssertShows(Colors.Black, 0, At(135, 223));
    }

    [Fact]
    public void MouseDownAndUpOnAnItemRaiseTheirEventsWithTheItemAndTheButton()
    {
        var control = ShowDemo(DemoSettings());
        var seen = new List<string>();
        control.OnMenuItemMouseDown += (s, e) => seen.Add($"down {Label(s as MenuItem)} {e.OriginalMouseEvent.Buttons}");
        control.OnMenuItemMouseUp += (s, e) => seen.Add($"up {Label(s as MenuItem)} {e.OriginalMouseEvent.Buttons}");

        // Press and Release also move the pointer; item L must be the sender of both events, with
        // the Alternate button passed through.
        Desktop.Press(At(30, 115), MouseButtons.Alternate, Keys.None);
        Desktop.Release(At(30, 115), MouseButtons.Alternate, Keys.None);

        Assert.Equal(new[] { "down L Alternate", "up L Alternate" }, seen);
    }

    [Fact]
    public void ItemsAreHitBetweenTheirRingEdgesAndOutsideTheGaps()
    {
        var control = ShowDemo(DemoSettings());
        // Ring 0 runs from radius 70 to 160; items L (0° to 60°) and O (300° to 360°) meet at 0° with a 3 px gap.
        var expected = new (PointF Point, char? Item)[]
        {
            (At(90, 73), 'C'), (At(90, 157), 'C'), (At(90, 163), null),
            (new(Cx + 115, Cy), null), (new(Cx + 115, Cy + 3), 'L'), (new(Cx + 115, Cy - 3), 'O'),
        };

        // Points 3 px inside each ring edge hit C and 3 px outside hit nothing; in the gap at 0°,
        // 3 px down (clockwise) reaches L and 3 px up reaches O.
        foreach (var (point, item) in expected)
        {
            Desktop.MoveMouse(point);
            Assert.Equal(item, Label(control.CurrentHoveredElement));
        }

        // 67 is 3 px inside ring 0's inner edge, so the central circle is hit, and it stays
        // hovered at 60.
        Desktop.MoveMouse(At(90, 67));
        var circle = Assert.IsType<CentralCircle>(control.CurrentHoveredElement);
        Desktop.MoveMouse(At(90, 60));
        Assert.True(circle.IsHover);
        // The handler is added only now, so it records just the move from the circle into the gap,
        // whose destination is no element.
        var left = new List<IElement?>();
        control.OnUIElementLeave += (s, e) => left.Add(e.Destination.segment);
        Desktop.MoveMouse(new PointF(Cx + 115, Cy));
        Assert.Null(control.CurrentHoveredElement);
        Assert.Equal(new IElement?[] { null }, left);
        Assert.False(circle.IsHover);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SettingsAndContentsApplyInEitherOrder(bool settingsFirst)
    {
        var settings = DemoSettings();
        settings.Theme.MenuItemNormalColor = Color.FromArgb(200, 30, 30);
        // The menu is deserialized with default settings, while the other settings carry the item
        // colour (200, 30, 30); in both orders the painted item must take that colour.
        var menu = DefaultMenu(new RadialMenuSettings());

        Show(c =>
        {
            if (settingsFirst) c.SetRadialMenuSettings(settings);
            c.SetMenuContents(menu);
            if (!settingsFirst) c.SetRadialMenuSettings(settings);
        });

        AssertShows(settings.Theme.MenuItemNormalColor, settings.Animation.MenuItemDefaultOpacity, At(30, 115));
        AssertShows(settings.Theme.CentralCircleColor, settings.Theme.CentralCircleOpacity, new PointF(Cx, Cy));
    }

    /// <summary>
    /// Gives the protected DrawShadowFromPath a caller; the dependencies are null and the abstract
    /// members do nothing, as the test uses Draw alone.
    /// </summary>
    private sealed class ShadowRenderer() : ControlRendererBase<object, object>(null!, null!, null!)
    {
        protected override void PrepareMaskForElement(object element, IDrawContext context) { }
        public override bool Animate(float elapsedMs, object renderData) => false;
        public override bool Render(object renderData, IDrawContext context, SKCanvas canvas) => false;
        public bool Draw(SKPath path, SKCanvas canvas) => DrawShadowFromPath(path, 10, 10, 0, SKColors.Black, canvas);
    }

    [Fact]
    public void AShadowShowsOutsideItsShapeAndNotUnderIt()
    {
        using var bitmap = new SKBitmap(100, 100);
        bitmap.Erase(SKColors.Transparent);
        using var canvas = new SKCanvas(bitmap);
        using var path = new SKPath();
        path.AddRect(new SKRect(20, 20, 60, 60)); // padded by 10 to (30, 30, 70, 70), its shadow at (40, 40, 80, 80)

        Assert.True(new ShadowRenderer().Draw(path, canvas));
        canvas.Flush();
        // On a transparent bitmap, (75, 75) is inside the shadow but outside the shape and must be
        // opaque, while (50, 50) inside the shape must stay untouched: neither the shape nor its
        // shadow is painted there.
        Assert.Equal(255, bitmap.GetPixel(75, 75).Alpha);
        Assert.Equal(0, bitmap.GetPixel(50, 50).Alpha);
    }
}
