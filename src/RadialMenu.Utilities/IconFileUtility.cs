/*
 * Stores multi-resolution icons as a *.frames directory that holds one PNG per frame plus a
 * manifest.json recording each frame's file name, scale and pixel size. Saving checks the icon and
 * the path, then rebuilds the directory from scratch. Loading checks the path, reads the manifest
 * back and decodes each listed PNG into a frame. Every public method runs the path through the
 * same extension test, so only paths ending in .frames, in any letter case, are read, written or
 * deleted. Most failures are logged to the app logger and reported as null or false rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

using RadialMenu.Utilities.Loggers;

using Eto.Drawing;

namespace RadialMenu.Utilities;

public static class IconFileUtility
{
    /// <summary>
    /// Compared against Path.GetExtension, which includes the leading dot, so "Save.frames" and
    /// "SAVE.FRAMES" both match but "Save.frames.bak" does not.
    /// </summary>
    private const string FramesDirectorySuffix = ".frames";
    /// <summary>
    /// Lives inside the frames directory; loading returns null when it is absent, even if frame
    /// PNGs are present.
    /// </summary>
    private const string FramesManifestFileName = "manifest.json";

    /// <summary>
    /// Serialized and deserialized with default System.Text.Json options, so the JSON property
    /// names are the PascalCase names below, matched case-sensitively.
    /// </summary>
    private sealed class IconFramesManifest
    {
        public int Version { get; set; } = 1;
        public List<IconFrameEntry> Frames { get; set; } = new List<IconFrameEntry>();
    }

    /// <summary>
    /// Loading builds each frame from FileName and Scale only; FileName is relative to the frames
    /// directory.
    /// </summary>
    private sealed class IconFrameEntry
    {
        public string? FileName { get; set; }
        public float Scale { get; set; }
        public int PixelWidth { get; set; }
        public int PixelHeight { get; set; }
    }

    /// <summary>
    /// Loads an icon from a *.frames directory that contains one PNG file per frame.
    /// </summary>
    /// <param name="iconPath">Path to a *.frames directory on disk, or null/empty.</param>
    /// <returns>An Icon object with the loaded icon, or null if the path is invalid or loading fails.</returns>
    public static Icon? LoadIcon(string iconPath)
    {
        // A whitespace-only path gets past this check but then fails the extension test, because
        // it has no extension.
        if (string.IsNullOrEmpty(iconPath))
        {
            LoggersManager.GetLogger(LoggerType.APP_LOG).Warn("Icon path is null or empty");
            return null;
        }

        // Checked before touching the disk, so a plain file path such as "icon.png" is never
        // opened.
        if (!_IsFramesDirectoryPath(iconPath))
        {
            LoggersManager.GetLogger(LoggerType.APP_LOG).Warn("Invalid icon path (expected *.frames directory): " + iconPath);
            return null;
        }

        // A regular file that happens to be named *.frames fails here, because Directory.Exists is
        // false for files.
        if (!Directory.Exists(iconPath))
        {
            LoggersManager.GetLogger(LoggerType.APP_LOG).Warn("Icon directory doesn't exist: " + iconPath);
            return null;
        }

        // Can still return null, for example when manifest.json is missing, and that case is not
        // logged.
        return _TryLoadMultiFrameIcon(iconPath);
    }

    /// <summary>
    /// Saves an Eto.Drawing.Icon to a *.frames directory. One PNG is written per frame
    /// and a manifest.json preserves each frame's scale.
    /// </summary>
    /// <param name="icon">The icon to save.</param>
    /// <param name="filePath">The *.frames directory path.</param>
    /// <returns>True if the icon was saved successfully, false otherwise.</returns>
    public static bool SaveIcon(Icon icon, string filePath)
    {
        if (icon == null)
        {
            LoggersManager.GetLogger(LoggerType.APP_LOG).Warn("Cannot save null icon");
            return false;
        }

        if (string.IsNullOrEmpty(filePath))
        {
            LoggersManager.GetLogger(LoggerType.APP_LOG).Warn("File path is null or empty");
            return false;
        }

        if (!_IsFramesDirectoryPath(filePath))
        {
            LoggersManager.GetLogger(LoggerType.APP_LOG).Warn("Invalid icon path (expected *.frames directory): " + filePath);
            return false;
        }

        try
        {
            // Creates only the parent folder: for "data/a.frames" this is "data". The .frames
            // directory itself is recreated in _SaveMultiFrameDirectory.
            var directoryPath = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            var frames = icon.Frames?.ToList();
            // The empty check runs before any deletion, so an icon with no frames leaves an
            // existing save on disk untouched.
            if (frames == null || frames.Count == 0)
            {
                LoggersManager.GetLogger(LoggerType.APP_LOG).Warn("Cannot save icon without frames");
                return false;
            }

            // An exception thrown in here is caught below and gives false; by then the old
            // contents may already be deleted and only some frames written.
            _SaveMultiFrameDirectory(filePath, frames);
            LoggersManager.GetLogger(LoggerType.APP_LOG).Debug("Icon saved successfully to " + filePath);
            return true;
        }
        catch (Exception ex)
        {
            LoggersManager.GetLogger(LoggerType.APP_LOG).Error("Failed to save icon to " + filePath + ": " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Checks if an icon directory exists at the specified path.
    /// </summary>
    /// <param name="iconPath">The path to check.</param>
    /// <returns>True if the directory exists, false otherwise.</returns>
    public static bool IconFileExists(string iconPath)
    {
        if (string.IsNullOrEmpty(iconPath))
        {
            return false;
        }

        // A directory without the .frames extension reports false even if it exists. The manifest
        // is not checked, so LoadIcon can still return null when this returns true.
        return _IsFramesDirectoryPath(iconPath) && Directory.Exists(iconPath);
    }

    /// <summary>
    /// Deletes an icon directory if it exists.
    /// </summary>
    /// <param name="iconPath">The path to the icon directory to delete.</param>
    /// <returns>True if deletion was successful or directory doesn't exist, false if deletion failed.</returns>
    public static bool DeleteIcon(string iconPath)
    {
        if (string.IsNullOrEmpty(iconPath))
        {
            return true; // Nothing to delete
        }

        // Rejecting paths without the .frames extension keeps the recursive delete below from
        // removing any other kind of directory.
        if (!_IsFramesDirectoryPath(iconPath))
        {
            LoggersManager.GetLogger(LoggerType.APP_LOG).Warn("Invalid icon path (expected *.frames directory): " + iconPath);
            return false;
        }

        if (!Directory.Exists(iconPath))
        {
            return true; // Already doesn't exist
        }

        try
        {
            // The delete is recursive, so every frame PNG and manifest.json are removed along with
            // the directory.
            Directory.Delete(iconPath, true);
            LoggersManager.GetLogger(LoggerType.APP_LOG).Debug("Icon deleted successfully: " + iconPath);
            return true;
        }
        catch (Exception ex)
        {
            LoggersManager.GetLogger(LoggerType.APP_LOG).Error("Failed to delete icon " + iconPath + ": " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Wipes any previous save first, so PNGs left over from an earlier icon with more frames or
    /// other sizes do not sit beside the new manifest.
    /// </summary>
    private static void _SaveMultiFrameDirectory(string framesDirectory, List<IconFrame> frames)
    {
        if (Directory.Exists(framesDirectory))
        {
            Directory.Delete(framesDirectory, true);
        }

        Directory.CreateDirectory(framesDirectory);

        var manifest = new IconFramesManifest();

        for (int i = 0; i < frames.Count; i++)
        {
            var frame = frames[i];
            // A scale of zero or less is written as 1, the same fallback applied when loading.
            var scale = frame.Scale > 0.0f ? frame.Scale : 1.0f;
            var pixelSize = frame.PixelSize;

            // The name embeds the index, padded to two digits, and the pixel size: frame 3 at
            // 64x64 becomes "frame_03_64x64.png". The index keeps names unique even when two
            // frames share a size.
            var fileName = $"frame_{i:D2}_{pixelSize.Width}x{pixelSize.Height}.png";
            var filePath = Path.Combine(framesDirectory, fileName);
            frame.Bitmap.Save(filePath, ImageFormat.Png);

            manifest.Frames.Add(new IconFrameEntry
            {
                FileName = fileName,
                Scale = scale,
                PixelWidth = pixelSize.Width,
                PixelHeight = pixelSize.Height
            });
        }

        var manifestPath = Path.Combine(framesDirectory, FramesManifestFileName);
        // Produces single-line JSON with the default PascalCase names that Deserialize expects
        // when loading.
        var manifestJson = JsonSerializer.Serialize(manifest, new JsonSerializerOptions
        {
            WriteIndented = false
        });
        // The manifest is written last, after all PNGs.
        File.WriteAllText(manifestPath, manifestJson);
    }

    private static Icon? _TryLoadMultiFrameIcon(string framesDirectory)
    {
        var manifestPath = Path.Combine(framesDirectory, FramesManifestFileName);
        if (!File.Exists(manifestPath))
        {
            // With no manifest the directory counts as holding no icon, and this returns null
            // without logging.
            return null;
        }

        // Declared outside the try so the catch can dispose bitmaps already loaded when a later
        // frame throws.
        List<IconFrame>? loadedFrames = null;
        try
        {
            var manifestJson = File.ReadAllText(manifestPath);
            var manifest = JsonSerializer.Deserialize<IconFramesManifest>(manifestJson);
            // A manifest whose JSON is the literal null deserializes to null, and one with an
            // empty Frames array is rejected as well.
            if (manifest?.Frames == null || manifest.Frames.Count == 0)
            {
                LoggersManager.GetLogger(LoggerType.APP_LOG).Warn("Invalid icon frames manifest: " + manifestPath);
                return null;
            }

            loadedFrames = new List<IconFrame>(manifest.Frames.Count);
            foreach (var entry in manifest.Frames)
            {
                // One bad entry discards the whole icon; the bitmaps built for earlier entries are
                // disposed first so they are not leaked.
                if (entry == null || string.IsNullOrEmpty(entry.FileName))
                {
                    LoggersManager.GetLogger(LoggerType.APP_LOG).Warn("Invalid frame entry in manifest: " + manifestPath);
                    loadedFrames.ForEach(frame => frame.Bitmap.Dispose());
                    return null;
                }

                var framePath = Path.Combine(framesDirectory, entry.FileName);
                if (!File.Exists(framePath))
                {
                    LoggersManager.GetLogger(LoggerType.APP_LOG).Warn("Missing icon frame file: " + framePath);
                    loadedFrames.ForEach(frame => frame.Bitmap.Dispose());
                    return null;
                }

                // Clone so the underlying bitmap isn't kept open by the stream.
                using var fileStream = File.OpenRead(framePath);
                // Both using declarations end with this loop pass, so each file stream and source
                // bitmap are released before the next entry is read.
                using var sourceBitmap = new Bitmap(fileStream);
                var clonedBitmap = new Bitmap(sourceBitmap);
                // The same rule as on save: a scale of zero or less becomes 1.
                var frameScale = entry.Scale > 0.0f ? entry.Scale : 1.0f;
                loadedFrames.Add(new IconFrame(frameScale, clonedBitmap));
            }

            return loadedFrames.Count > 0 ? new Icon(loadedFrames) : null;
        }
        catch (Exception ex)
        {
            LoggersManager.GetLogger(LoggerType.APP_LOG).Warn("Failed to load multi-frame icon directory " + framesDirectory + ": " + ex.Message);
            // loadedFrames is still null if reading or parsing the manifest threw, hence the
            // null-conditional.
            loadedFrames?.ForEach(frame => frame.Bitmap.Dispose());
            return null;
        }
    }

    private static bool _IsFramesDirectoryPath(string iconPath)
    {
        // Repeats the callers' null check so this helper holds on its own; the extension
        // comparison ignores case.
        return !string.IsNullOrEmpty(iconPath) &&
               string.Equals(Path.GetExtension(iconPath), FramesDirectorySuffix, StringComparison.OrdinalIgnoreCase);
    }
}
