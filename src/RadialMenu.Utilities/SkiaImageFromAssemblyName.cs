using System.Reflection;
using System.IO;
using SkiaSharp;

namespace RadialMenu.Utilities;

public static class SkiaImageFromAssemblyName
{
    /// <summary>
    /// Loads an SKImage from an embedded resource by its name, using the calling assembly.
    /// </summary>
    /// <param name="resourceName">The name of the embedded resource.</param>
    /// <returns>The loaded SKImage.</returns>
    public static SKImage LoadImageFromResource(string resourceName)
    {
        // The resource is looked up in the assembly of the direct caller, not in this one, so the
        // name must match an embedded resource of that caller.
        var callingAssembly = Assembly.GetCallingAssembly();
        using Stream? stream = callingAssembly.GetManifestResourceStream(resourceName);
        if (stream == null)
        {
            throw new FileNotFoundException($"Resource '{resourceName}' not found.");
        }

        // The resource stream stays open until the image is loaded and is disposed when this
        // method returns.
        return LoadImageFromResource(stream);
    }

    /// <summary>
    /// Loads an SKImage from a stream.
    /// </summary>
    /// <param name="stream">The stream containing the image data.</param>
    /// <returns>The loaded SKImage.</returns>
    public static SKImage LoadImageFromResource(Stream stream)
    {
        using var managedStream = new SKManagedStream(stream);
        return SKImage.FromEncodedData(managedStream);
    }
}
