/*
 * Loads sample icons for demo mode from embedded menu-data resources, where each icon is a
 * "*.frames" folder holding a manifest.json and one image per frame. LoadIcon reads the manifest,
 * opens each listed frame and decodes it into a Bitmap, then builds an Icon from all frames with
 * their scales. A missing or malformed part makes it return null instead of an icon. SaveIcon and
 * DeleteIcon report success without touching anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Eto.Drawing;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Application.Serialization.Services
{
    /// <summary>
    /// Demo icon storage backend that loads preinstalled sample icons from embedded resources.
    /// This backend never writes to disk.
    /// </summary>
    public class DemoEmbeddedIconStorageBackend : IIconStorageBackend
    {
        private const string FramesDirectorySuffix = ".frames";
        private const string FramesManifestFileName = "manifest.json";

        private readonly DemoMenuDataEmbeddedResourceStore _resourceStore;

        public DemoEmbeddedIconStorageBackend(string rootStoragePath)
        {
            _resourceStore = new DemoMenuDataEmbeddedResourceStore(rootStoragePath);
        }

        public bool SaveIcon(Icon icon, string iconPath)
        {
            // Always reports success so callers go on as if the icon were stored; nothing is
            // written.
            return true;
        }

        public Icon LoadIcon(string iconPath)
        {
            // Only "*.frames" paths are accepted, such as "Icons/save.frames"; a plain image file
            // path is rejected with a warning.
            if (!_IsFramesDirectoryPath(iconPath))
            {
                LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                    .Warn($"Invalid embedded icon path (expected *.frames directory): {iconPath}");
                return null;
            }

            // Path.Combine uses the OS separator, which the resource store turns back into '/'
            // before the lookup.
            string manifestPath = Path.Combine(iconPath, FramesManifestFileName);
            using (var manifestStream = _resourceStore.OpenRead(manifestPath))
            {
                if (manifestStream == null)
                {
                    LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                        .Warn($"Embedded icon manifest not found: {manifestPath}");
                    return null;
                }

                try
                {
                    // Default options make property matching case-sensitive, so manifest keys must
                    // be spelled "Frames", "FileName" and "Scale" as declared below; any parse
                    // error is caught below and yields null.
                    var manifest = JsonSerializer.Deserialize<IconFramesManifest>(manifestStream);
                    // A JSON null, an explicit null list or an empty frame list is rejected.
                    if (manifest?.Frames == null || manifest.Frames.Count == 0)
                    {
                        LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                            .Warn($"Invalid embedded icon manifest: {manifestPath}");
                        return null;
                    }

                    var frames = new List<IconFrame>(manifest.Frames.Count);
                    foreach (var entry in manifest.Frames)
                    {
                        // One bad entry rejects the whole icon rather than skipping that frame.
                        if (entry == null || string.IsNullOrEmpty(entry.FileName))
                        {
                            LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                                .Warn($"Invalid frame entry in embedded manifest: {manifestPath}");
                            return null;
                        }

                        string framePath = Path.Combine(iconPath, entry.FileName);
                        using (var frameStream = _resourceStore.OpenRead(framePath))
                        {
                            if (frameStream == null)
                            {
                                LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                                    .Warn($"Embedded icon frame not found: {framePath}");
                                return null;
                            }

                            using (var original = new Bitmap(frameStream))
                            {
                                // The icon keeps this second Bitmap, built from the decoded one;
                                // the decoded Bitmap and its stream are disposed when the using
                                // blocks end.
                                var copy = new Bitmap(original);
                                // A missing or non-positive scale falls back to 1; for example, an
                                // entry without "Scale" deserializes to 0 and becomes 1f.
                                float scale = entry.Scale > 0f ? entry.Scale : 1f;
                                frames.Add(new IconFrame(scale, copy));
                            }
                        }
                    }

                    return frames.Count > 0 ? new Icon(frames) : null;
                }
                catch (Exception ex)
                {
                    // Decode and JSON errors turn into a warning and a null result instead of an
                    // exception.
                    LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                        .Warn($"Failed to load embedded icon from {iconPath}: {ex.Message}");
                    return null;
                }
            }
        }

        private static bool _IsFramesDirectoryPath(string iconPath)
        {
            // Path.GetExtension reads the text from the last dot of the final segment, so a
            // trailing separator such as "save.frames/" yields an empty extension and fails.
            return !string.IsNullOrEmpty(iconPath)
                   && string.Equals(Path.GetExtension(iconPath), FramesDirectorySuffix, StringComparison.OrdinalIgnoreCase);
        }

        public bool DeleteIcon(string iconPath)
        {
            return true;
        }

        /// <summary>
        /// Shape of manifest.json inside each frames folder; LoadIcon reads only Frames and each
        /// entry's FileName and Scale.
        /// </summary>
        private sealed class IconFramesManifest
        {
            public int Version { get; set; }
            public List<IconFrameEntry> Frames { get; set; } = new List<IconFrameEntry>();
        }

        private sealed class IconFrameEntry
        {
            public string FileName { get; set; }
            public float Scale { get; set; }
            public int PixelWidth { get; set; }
            public int PixelHeight { get; set; }
        }
    }
}
