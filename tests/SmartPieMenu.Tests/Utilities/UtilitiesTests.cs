/*
 * Exercises the icon file, resize, Eto-to-Skia conversion and logger utilities against an
 * in-memory two-frame icon, each test writing into its own fresh temp directory. Calls run in a
 * required order: save, load, then delete an icon; initialize loggers, log, then flush before
 * reading the log files back.
 */
using Eto.Drawing;
using NLog;
using RadialMenu.Utilities;
using RadialMenu.Utilities.Loggers;
using Xunit;

namespace SmartPieMenu.Tests.Utilities;

public class UtilitiesTests
{
    /// <summary>
    /// Frames at scales 1 and 2 with widths 16 and 32, so a test can tell from the width which
    /// frame was picked or scaled.
    /// </summary>
    private static Icon TwoFrameIcon() => new(new[]
    {
        new IconFrame(1f, new Bitmap(new Size(16, 16), PixelFormat.Format32bppRgba)),
        new IconFrame(2f, new Bitmap(new Size(32, 32), PixelFormat.Format32bppRgba)),
    });

    /// <summary>
    /// A new GUID-named directory per call keeps tests from sharing or clobbering files.
    /// </summary>
    private static string TempDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

    [Fact]
    public void SavedIconLoadsBackWithItsFrames()
    {
        var path = Path.Combine(TempDir(), "item.frames");
        Assert.True(IconFileUtility.SaveIcon(TwoFrameIcon(), path));

        var loaded = IconFileUtility.LoadIcon(path)!;
        Assert.Equal(new[] { (1f, 16), (2f, 32) }, loaded.Frames.Select(f => (f.Scale, f.PixelSize.Width)));
        Assert.True(IconFileUtility.DeleteIcon(path));
        Assert.False(IconFileUtility.IconFileExists(path));
    }

    [Fact]
    public void MissingOrMisnamedIconPathsLoadNothing()
    {
        Assert.Null(IconFileUtility.LoadIcon(Path.Combine(TempDir(), "absent.frames")));
        // A directory path, not a file, also loads as null; a .png target makes SaveIcon return
        // false.
        Assert.Null(IconFileUtility.LoadIcon(TempDir()));
        Assert.False(IconFileUtility.SaveIcon(TwoFrameIcon(), Path.Combine(TempDir(), "icon.png")));
    }

    [Fact]
    public void ResizedIconHasTheAskedPixelSizePerFrameScale()
    {
        var resized = IconResize.ResizeToTargetSize(TwoFrameIcon(), new Size(24, 20))!;
        // The requested 24x20 applies at scale 1, so the scale-2 frame becomes 48x40.
        Assert.Equal(new[] { new Size(24, 20), new Size(48, 40) }, resized.Frames.Select(f => f.PixelSize));
    }

    [Fact]
    public void ConverterTakesTheFrameNearestTheScale()
    {
        // 1.8 is nearer 2 than 1, giving the 32-pixel frame; 1.2 is nearer 1, giving 16; 20x20 at
        // scale 2 gives width 40.
        Assert.Equal(32, EtoToSkiaConverter.ConvertToSkBitmap(TwoFrameIcon(), screenScale: 1.8f)!.Width);
        Assert.Equal(16, EtoToSkiaConverter.ConvertToSkBitmap(TwoFrameIcon(), screenScale: 1.2f)!.Width);
        Assert.Equal(40, EtoToSkiaConverter.ConvertToSkBitmap(TwoFrameIcon(), 20, 20, 2f)!.Width);
    }

    [Fact]
    public void EnabledLoggerWritesItsLinesToItsFile()
    {
        var logs = TempDir();
        LoggersManager.InitializeLoggers(logs, new List<LoggerType> { LoggerType.PERF }, logDebugMessages: false);
        LoggersManager.GetLogger(LoggerType.PERF).Info("frame took 3 ms");
        LoggersManager.GetLogger(LoggerType.DRAWING).Info("not enabled");
        // Flushing writes buffered lines to disk before the files are read.
        LogManager.Flush();

        Assert.Contains("frame took 3 ms", File.ReadAllText(Path.Combine(logs, "radialmenu_logs_performance.txt")));
        // DRAWING was not enabled, so no drawing file appears, while the app log is written even
        // though only PERF was listed.
        Assert.False(File.Exists(Path.Combine(logs, "radialmenu_logs_drawing.txt")));
        Assert.Contains("Application logger initialized", File.ReadAllText(Path.Combine(logs, "radialmenu_logs_app.txt")));
    }
}
