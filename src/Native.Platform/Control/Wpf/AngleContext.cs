/*
 * Sets up an ANGLE EGL context on a 1x1 offscreen pbuffer and connects it to Direct3D 11, so GL
 * rendering can land in shared D3D11 textures. All instances share one process-wide EGL display
 * through a lock-guarded reference count. Initialize acquires that display, picks a config,
 * creates an ES 3 context and makes it current. Dispose, and any failure after the display is
 * acquired, destroy the instance's EGL objects before releasing the display. After Initialize,
 * CreateSharedTexture lazily wraps ANGLE's own D3D11 device to make a shareable BGRA texture, and
 * CreateSurfaceForTexture turns that texture's shared handle into an EGL pbuffer that
 * GetFramebufferForSurface makes current.
 */
using System;
using System.Runtime.InteropServices;
using Vortice.Direct3D11;
using Vortice.DXGI;
using NLog;
using RadialMenu.Utilities.Loggers;

namespace Native.Platform.Control.Wpf
{
    /// <summary>
    /// Manages ANGLE EGL initialization and D3D11 device access for WPF integration.
    /// </summary>
    public class AngleContext : IDisposable
    {
        /// <summary>
        /// Guards the static display handle and its count, so concurrent Initialize and Dispose
        /// calls on different instances cannot both run eglInitialize or eglTerminate.
        /// </summary>
        private static readonly object EglSync = new object();
        /// <summary>
        /// One EGL display shared by every instance; it is reset to zero when eglInitialize fails
        /// or when the last reference is released.
        /// </summary>
        private static IntPtr _sharedEglDisplay = IntPtr.Zero;
        /// <summary>
        /// Number of live references to the shared display; eglInitialize runs only on the step
        /// from 0 to 1, and eglTerminate only on the step from 1 to 0.
        /// </summary>
        private static int _sharedEglDisplayRefCount;

        /// <summary>
        /// Per-instance copy of the shared display, set only while this instance holds a reference;
        /// CleanupEglObjects and DestroySurface skip their EGL calls once it is zero.
        /// </summary>
        private IntPtr _eglDisplay = IntPtr.Zero;
        private IntPtr _eglContext = IntPtr.Zero;
        private IntPtr _eglSurface = IntPtr.Zero;
        private IntPtr _eglConfig = IntPtr.Zero;
        /// <summary>
        /// Wrapper around ANGLE's D3D11 device, created on the first successful CreateSharedTexture
        /// call and reused afterwards; ResolveMultisample does nothing until it exists.
        /// </summary>
        private ID3D11Device _d3d11Device = null;
        /// <summary>
        /// Set only after the context is current; CreateSharedTexture and CreateSurfaceForTexture
        /// return null or zero while it is false.
        /// </summary>
        private bool _isInitialized = false;
        /// <summary>
        /// Lets ReleaseDisplayReference tell whether this instance incremented the shared count, so
        /// a failed acquire or a second release does not decrement it.
        /// </summary>
        private bool _hasDisplayReference = false;

        /// <summary>
        /// glFinish blocks until every GL command issued to the context current on the calling
        /// thread has completed.
        /// </summary>
        public void WaitForGpu()
        {
            GL.Finish();
        }

        /// <summary>
        /// Initializes ANGLE EGL context.
        /// </summary>
        public bool Initialize()
        {
            // Shared failure path: cleanup runs before the release because CleanupEglObjects needs
            // _eglDisplay, and ReleaseDisplayReference zeroes it.
            bool FailInitialization(string message)
            {
                LoggersManager.GetLogger(LoggerType.AngleEssential).Error(message);
                CleanupEglObjects();
                ReleaseDisplayReference();
                return false;
            }

            try
            {
                // A failed acquire has created nothing yet, so it returns without cleanup.
                if (!TryAcquireDisplayReference())
                    return false;

                // Check for required extensions
                string extensions = EGL.QueryString(_eglDisplay, EGL.EGL_EXTENSIONS);
                LoggersManager.GetLogger(LoggerType.AngleEssential).Info($"EGL Extensions: {extensions}");

                // A missing extension is only logged; initialization still continues, and the
                // later CreateSurfaceForTexture call is where its absence would surface.
                if (extensions == null || !extensions.Contains("EGL_ANGLE_d3d_share_handle_client_buffer"))
                {
                    LoggersManager.GetLogger(LoggerType.AngleEssential).Warn("EGL_ANGLE_d3d_share_handle_client_buffer is NOT supported!");
                }
                else
                {
                    LoggersManager.GetLogger(LoggerType.AngleEssential).Info("EGL_ANGLE_d3d_share_handle_client_buffer is supported");
                }

                // Configure EGL
                int[] configAttribs = new int[]
                {
                    EGL.EGL_RED_SIZE, 8,
                    EGL.EGL_GREEN_SIZE, 8,
                    EGL.EGL_BLUE_SIZE, 8,
                    EGL.EGL_ALPHA_SIZE, 8,
                    EGL.EGL_DEPTH_SIZE, 0,
                    EGL.EGL_STENCIL_SIZE, 8,
                    EGL.EGL_SAMPLE_BUFFERS, 0,
                    EGL.EGL_SAMPLES, 0,
                    EGL.EGL_SURFACE_TYPE, EGL.EGL_PBUFFER_BIT,
                    EGL.EGL_RENDERABLE_TYPE, EGL.EGL_OPENGL_ES2_BIT,
                    EGL.EGL_NONE
                };

                // Only the first matching config is requested; EGL fills this one-element array,
                // and numConfigs reports how many were written.
                IntPtr[] configs = new IntPtr[1];
                int numConfigs;

                // A true return with zero matches still counts as failure, because configs[0]
                // would then hold no valid config.
                if (!EGL.ChooseConfig(_eglDisplay, configAttribs, configs, configs.Length, out numConfigs) || numConfigs == 0)
                {
                    return FailInitialization("Failed to choose EGL config");
                }

                // Kept for the instance's lifetime, because CreateSurfaceForTexture builds its
                // pbuffers with this same config.
                _eglConfig = configs[0];

                // Create context with ES3
                int[] contextAttribs = new int[]
                {
                    EGL.EGL_CONTEXT_CLIENT_VERSION, 3,
                    EGL.EGL_NONE
                };

                // No share context is passed, so this context shares GL objects with no other
                // context.
                _eglContext = EGL.CreateContext(_eglDisplay, _eglConfig, IntPtr.Zero, contextAttribs);
                if (_eglContext == IntPtr.Zero)
                {
                    return FailInitialization("Failed to create EGL context");
                }

                // Create a small pbuffer surface for context activation.
                int[] surfaceAttribs = new int[]
                {
                    EGL.EGL_WIDTH, 1,
                    EGL.EGL_HEIGHT, 1,
                    EGL.EGL_NONE
                };

                // This 1x1 surface exists only so the context has something to be current on
                // before any texture-backed surface is created.
                _eglSurface = EGL.CreatePbufferSurface(_eglDisplay, _eglConfig, surfaceAttribs);
                if (_eglSurface == IntPtr.Zero)
                {
                    return FailInitialization("Failed to create EGL surface");
                }

                // The context becomes current on the calling thread only, so later GL calls must
                // come from this same thread.
                if (!EGL.MakeCurrent(_eglDisplay, _eglSurface, _eglSurface, _eglContext))
                {
                    return FailInitialization("Failed to make EGL context current");
                }

                _isInitialized = true;
                LoggersManager.GetLogger(LoggerType.AngleEssential).Info("ANGLE context initialized successfully");
                return true;
            }
            catch (Exception e)
            {
                // Mirrors FailInitialization, so an exception thrown midway still frees whatever
                // was already created and drops the display reference.
                LoggersManager.GetLogger(LoggerType.AngleEssential).Error($"ANGLE initialization error: {e.Message}");
                CleanupEglObjects();
                ReleaseDisplayReference();
                return false;
            }
        }

        /// <summary>
        /// Gets the default display when none is held yet, and initializes it only for the first
        /// holder. For example, the first instance sees count 0, initializes, and leaves count 1;
        /// the second sees count 1, skips eglInitialize, and leaves count 2.
        /// </summary>
        private bool TryAcquireDisplayReference()
        {
            lock (EglSync)
            {
                if (_sharedEglDisplay == IntPtr.Zero)
                {
                    // IntPtr.Zero is EGL_DEFAULT_DISPLAY, so ANGLE chooses its default backend
                    // display.
                    _sharedEglDisplay = EGL.GetDisplay(IntPtr.Zero);
                    if (_sharedEglDisplay == IntPtr.Zero)
                    {
                        LoggersManager.GetLogger(LoggerType.AngleEssential).Error("Failed to get EGL display");
                        return false;
                    }
                }

                if (_sharedEglDisplayRefCount == 0)
                {
                    if (!EGL.Initialize(_sharedEglDisplay, out int major, out int minor))
                    {
                        LoggersManager.GetLogger(LoggerType.AngleEssential).Error("Failed to initialize EGL");
                        // Clearing the handle makes the next attempt call eglGetDisplay again
                        // instead of reusing a display that failed to initialize.
                        _sharedEglDisplay = IntPtr.Zero;
                        return false;
                    }

                    LoggersManager.GetLogger(LoggerType.AngleEssential).Info($"EGL initialized: version {major}.{minor}");
                }

                _sharedEglDisplayRefCount++;
                _eglDisplay = _sharedEglDisplay;
                _hasDisplayReference = true;
                return true;
            }
        }

        /// <summary>
        /// Undoes TryAcquireDisplayReference. With count 2, one release leaves 1 and keeps the
        /// display; the next leaves 0, terminates the display and clears the static handle.
        /// </summary>
        private void ReleaseDisplayReference()
        {
            lock (EglSync)
            {
                // Returns early when this instance holds no reference, so calling Dispose after a
                // failed Initialize, or calling Dispose twice, leaves the shared count untouched.
                if (!_hasDisplayReference)
                    return;

                if (_sharedEglDisplayRefCount > 0)
                {
                    _sharedEglDisplayRefCount--;
                }

                if (_sharedEglDisplayRefCount == 0 && _sharedEglDisplay != IntPtr.Zero)
                {
                    EGL.Terminate(_sharedEglDisplay);
                    _sharedEglDisplay = IntPtr.Zero;
                }

                _hasDisplayReference = false;
                _eglDisplay = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Destroys the context and then the 1x1 surface, and resets the instance to the
        /// uninitialized state. It must run while _eglDisplay is still set, because every EGL call
        /// here is skipped without it.
        /// </summary>
        private void CleanupEglObjects()
        {
            if (_eglContext != IntPtr.Zero && _eglDisplay != IntPtr.Zero)
            {
                // Unbind the context from this thread, or EGL defers its release
                EGL.MakeCurrent(_eglDisplay, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                EGL.DestroyContext(_eglDisplay, _eglContext);
            }
            _eglContext = IntPtr.Zero;

            if (_eglSurface != IntPtr.Zero && _eglDisplay != IntPtr.Zero)
            {
                EGL.DestroySurface(_eglDisplay, _eglSurface);
            }
            _eglSurface = IntPtr.Zero;

            // The config handle belongs to the display and needs no destroy call, so it is only
            // forgotten.
            _eglConfig = IntPtr.Zero;
            _isInitialized = false;
        }

        /// <summary>
        /// Creates a shared D3D11 texture for rendering.
        /// </summary>
        public ID3D11Texture2D CreateSharedTexture(int width, int height, int sampleCount)
        {
            // Returns null before Initialize succeeds or after Dispose.
            if (!_isInitialized) return null;

            try
            {
                // The device is looked up only once; a zero handle leaves the field null, so the
                // next call tries again.
                if (_d3d11Device == null)
                {
                    // Get D3D11 device from ANGLE
                    IntPtr deviceHandle = EGL.GetD3D11Device(_eglDisplay);
                    LoggersManager.GetLogger(LoggerType.AngleEssential).Info($"D3D11 device pointer from ANGLE: 0x{deviceHandle.ToInt64():X}");
                    if (deviceHandle != IntPtr.Zero)
                    {
                        // Wraps the native pointer that ANGLE returned, so textures are created on
                        // the same device ANGLE renders with.
                        _d3d11Device = new ID3D11Device(deviceHandle);
                        LoggersManager.GetLogger(LoggerType.AngleEssential).Info($"D3D11 device from ANGLE: {_d3d11Device != null}");
                    }
                    else
                    {
                        LoggersManager.GetLogger(LoggerType.AngleEssential).Error("GetD3D11Device returned null pointer");
                    }
                }

                if (_d3d11Device == null)
                {
                    LoggersManager.GetLogger(LoggerType.AngleEssential).Error("Failed to get D3D11 device from ANGLE");
                    return null;
                }

                LoggersManager.GetLogger(LoggerType.AngleEssential).Info($"Creating texture {width}x{height} with sample count {sampleCount}");

                // B8G8R8A8 with one mip and one slice; RenderTarget lets the GPU draw into it, and
                // the Shared flag gives it the DXGI shared handle that CreateSurfaceForTexture
                // reads. sampleCount is passed unchanged with quality 0, so 1 gives a plain
                // texture and 4 gives a 4x multisampled one.
                var desc = new Texture2DDescription
                {
                    Width = width,
                    Height = height,
                    MipLevels = 1,
                    ArraySize = 1,
                    Format = Format.B8G8R8A8_UNorm,
                    SampleDescription = new SampleDescription(sampleCount, 0),
                    Usage = ResourceUsage.Default,
                    BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource,
                    CPUAccessFlags = CpuAccessFlags.None,
                    MiscFlags = ResourceOptionFlags.Shared
                };

                // Failures inside CreateTexture2D, such as an unsupported sample count, throw and
                // end in the catch below, which returns null.
                return _d3d11Device.CreateTexture2D(desc);
            }
            catch (Exception e)
            {
                LoggersManager.GetLogger(LoggerType.AngleEssential).Error($"CreateSharedTexture error: {e.Message}");
                return null;
            }
        }

        /// <summary>
        /// Creates an EGL surface from a D3D11 texture.
        /// </summary>
        public IntPtr CreateSurfaceForTexture(ID3D11Texture2D texture, int width, int height)
        {
            // Needs a texture created with the Shared flag, as CreateSharedTexture makes; the
            // returned surface belongs to the caller and is freed with DestroySurface.
            if (!_isInitialized || texture == null) return IntPtr.Zero;

            try
            {
                // The handle value is read while the DXGI interface is alive; `using` disposes
                // only this wrapper at the end of the scope.
                using var dxgiResource = texture.QueryInterface<IDXGIResource>();
                IntPtr sharedHandle = dxgiResource.SharedHandle;
                // A zero handle means the texture was not created as shareable, so no EGL surface
                // can be built from it.
                if (sharedHandle == IntPtr.Zero)
                {
                    LoggersManager.GetLogger(LoggerType.AngleEssential).Error("Shared handle is null");
                    return IntPtr.Zero;
                }

                LoggersManager.GetLogger(LoggerType.AngleEssential).Info($"Creating EGL surface from shared handle: 0x{sharedHandle.ToInt64():X} ({width}x{height})");
                LoggersManager.GetLogger(LoggerType.AngleEssential).Info($"EGL Display: 0x{_eglDisplay.ToInt64():X}, EGL Config: 0x{_eglConfig.ToInt64():X}");

                // width and height should match the texture's own size; TEXTURE_RGBA and
                // TEXTURE_2D let the surface also be bound as an RGBA 2D GL texture.
                int[] surfaceAttribs = new int[]
                {
                    EGL.EGL_WIDTH, width,
                    EGL.EGL_HEIGHT, height,
                    EGL.EGL_TEXTURE_FORMAT, EGL.EGL_TEXTURE_RGBA,
                    EGL.EGL_TEXTURE_TARGET, EGL.EGL_TEXTURE_2D,
                    EGL.EGL_NONE
                };

                // ANGLE opens the D3D11 texture through its share handle and wraps it as a
                // pbuffer, so GL draws into that surface write straight into the texture.
                IntPtr surface = EGL.CreatePbufferFromClientBuffer(
                    _eglDisplay,
                    EGL.EGL_D3D_TEXTURE_2D_SHARE_HANDLE_ANGLE,
                    sharedHandle,
                    _eglConfig,
                    surfaceAttribs
                );

                if (surface == IntPtr.Zero)
                {
                    // The EGL error code is read right after the failing call, before any other
                    // EGL call can overwrite it.
                    int error = EGL.GetError();
                    LoggersManager.GetLogger(LoggerType.AngleEssential).Error($"Failed to create pbuffer from D3D11 texture. EGL Error: 0x{error:X}");
                    return IntPtr.Zero;
                }

                LoggersManager.GetLogger(LoggerType.AngleEssential).Info($"Successfully created EGL surface: 0x{surface.ToInt64():X}");
                return surface;
            }
            catch (Exception e)
            {
                LoggersManager.GetLogger(LoggerType.AngleEssential).Error($"CreateSurfaceForTexture error: {e.Message}");
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Makes the given surface current; always returns the default framebuffer ID (0).
        /// </summary>
        public uint GetFramebufferForSurface(IntPtr surface)
        {
            // Rebinds the instance's context to the given surface for both drawing and reading, so
            // the next GL draws go into that surface's texture. The return value is 0 on every
            // path, which is the default framebuffer of whatever surface is current; only the log
            // records a failed bind.
            if (surface == IntPtr.Zero) return 0;

            // Make current with this surface
            if (!EGL.MakeCurrent(_eglDisplay, surface, surface, _eglContext))
            {
                LoggersManager.GetLogger(LoggerType.AngleEssential).Error("Failed to make surface current");
                return 0;
            }

            return 0;
        }

        /// <summary>
        /// Resolves multisampled rendering to a non-multisampled texture.
        /// </summary>
        public void ResolveMultisample(ID3D11Texture2D msaaTexture, ID3D11Texture2D targetTexture)
        {
            // Returns silently until CreateSharedTexture has obtained the device.
            if (_d3d11Device == null || msaaTexture == null || targetTexture == null) return;

            try
            {
                // Resolve MSAA to non-MSAA using ImmediateContext
                _d3d11Device.ImmediateContext.ResolveSubresource(targetTexture, 0, msaaTexture, 0, Format.B8G8R8A8_UNorm);
            }
            catch (Exception e)
            {
                LoggersManager.GetLogger(LoggerType.AngleEssential).Error($"ResolveMultisample error: {e.Message}");
            }
        }

        /// <summary>
        /// Destroys a surface.
        /// </summary>
        public void DestroySurface(IntPtr surface)
        {
            // Does nothing once Dispose has cleared _eglDisplay, so surfaces must be destroyed
            // before the context is disposed.
            if (surface != IntPtr.Zero && _eglDisplay != IntPtr.Zero)
            {
                EGL.DestroySurface(_eglDisplay, surface);
            }
        }

        /// <summary>
        /// Gets the procedure address for EGL extensions.
        /// </summary>
        public static IntPtr GetProcAddress(string name)
        {
            // Static because eglGetProcAddress takes no display, so it can be called before any
            // instance exists.
            return EGL.GetProcAddress(name);
        }

        /// <summary>
        /// Same order as the failure paths: EGL objects first, while the display handle is still
        /// known, then the display reference. Afterwards _isInitialized is false, so
        /// CreateSharedTexture returns null.
        /// </summary>
        public void Dispose()
        {
            CleanupEglObjects();
            ReleaseDisplayReference();
            _d3d11Device = null;
        }
    }

    /// <summary>
    /// EGL functions, with the ANGLE extensions, from ANGLE's libEGL.dll.
    /// </summary>
    internal static class EGL
    {
        /// <summary>
        /// Resolved by the normal DLL search, so ANGLE's libEGL.dll must sit where the process can
        /// load it.
        /// </summary>
        private const string LibEGL = "libEGL.dll";

        public const int EGL_NONE = 0x3038;
        public const int EGL_RED_SIZE = 0x3024;
        public const int EGL_GREEN_SIZE = 0x3023;
        public const int EGL_BLUE_SIZE = 0x3022;
        public const int EGL_ALPHA_SIZE = 0x3021;
        public const int EGL_DEPTH_SIZE = 0x3025;
        public const int EGL_STENCIL_SIZE = 0x3026;
        public const int EGL_SAMPLE_BUFFERS = 0x3032;
        public const int EGL_SAMPLES = 0x3031;
        public const int EGL_SURFACE_TYPE = 0x3033;
        public const int EGL_PBUFFER_BIT = 0x0001;
        public const int EGL_RENDERABLE_TYPE = 0x3040;
        public const int EGL_OPENGL_ES2_BIT = 0x0004;
        public const int EGL_CONTEXT_CLIENT_VERSION = 0x3098;
        public const int EGL_WIDTH = 0x3057;
        public const int EGL_HEIGHT = 0x3056;
        public const int EGL_DEVICE_EXT = 0x322C;
        public const int EGL_D3D11_DEVICE_ANGLE = 0x33A1;
        public const int EGL_D3D_TEXTURE_2D_SHARE_HANDLE_ANGLE = 0x3200;
        public const int EGL_TEXTURE_FORMAT = 0x3080;
        public const int EGL_TEXTURE_RGBA = 0x305E;
        public const int EGL_TEXTURE_TARGET = 0x3081;
        public const int EGL_TEXTURE_2D = 0x305F;
        public const int EGL_EXTENSIONS = 0x3055;

        [DllImport(LibEGL, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr eglGetDisplay(IntPtr display_id);

        /// <summary>
        /// EGLBoolean is a 32-bit integer, which matches the default 4-byte marshaling of a bool
        /// return.
        /// </summary>
        [DllImport(LibEGL, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool eglInitialize(IntPtr dpy, out int major, out int minor);

        /// <summary>
        /// Attribute lists are key/value pairs ended by EGL_NONE; without that terminator EGL would
        /// read past the end of the array.
        /// </summary>
        [DllImport(LibEGL, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool eglChooseConfig(IntPtr dpy, [In] int[] attrib_list, [Out] IntPtr[] configs, int config_size, out int num_config);

        [DllImport(LibEGL, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr eglCreateContext(IntPtr dpy, IntPtr config, IntPtr share_context, [In] int[] attrib_list);

        [DllImport(LibEGL, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr eglCreatePbufferSurface(IntPtr dpy, IntPtr config, [In] int[] attrib_list);

        [DllImport(LibEGL, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr eglCreatePbufferFromClientBuffer(IntPtr dpy, int buftype, IntPtr buffer, IntPtr config, [In] int[] attrib_list);

        [DllImport(LibEGL, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool eglMakeCurrent(IntPtr dpy, IntPtr draw, IntPtr read, IntPtr ctx);

        [DllImport(LibEGL, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr eglGetProcAddress(string procname);

        [DllImport(LibEGL, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool eglQueryDisplayAttribEXT(IntPtr dpy, int attribute, out IntPtr value);

        [DllImport(LibEGL, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool eglQueryDeviceAttribEXT(IntPtr device, int attribute, out IntPtr value);

        [DllImport(LibEGL, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool eglDestroyContext(IntPtr dpy, IntPtr ctx);

        [DllImport(LibEGL, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool eglDestroySurface(IntPtr dpy, IntPtr surface);

        [DllImport(LibEGL, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool eglTerminate(IntPtr dpy);

        [DllImport(LibEGL, CallingConvention = CallingConvention.Cdecl)]
        private static extern int eglGetError();

        [DllImport(LibEGL, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr eglQueryString(IntPtr dpy, int name);

        public static IntPtr GetDisplay(IntPtr displayId) => eglGetDisplay(displayId);

        public static bool Initialize(IntPtr display, out int major, out int minor)
            => eglInitialize(display, out major, out minor);

        public static bool ChooseConfig(IntPtr display, [In] int[] attribList, [Out] IntPtr[] configs, int configSize, out int numConfig)
            => eglChooseConfig(display, attribList, configs, configSize, out numConfig);

        public static IntPtr CreateContext(IntPtr display, IntPtr config, IntPtr shareContext, [In] int[] attribList)
            => eglCreateContext(display, config, shareContext, attribList);

        public static IntPtr CreatePbufferSurface(IntPtr display, IntPtr config, [In] int[] attribList)
            => eglCreatePbufferSurface(display, config, attribList);

        public static IntPtr CreatePbufferFromClientBuffer(IntPtr display, int buftype, IntPtr buffer, IntPtr config, [In] int[] attribList)
            => eglCreatePbufferFromClientBuffer(display, buftype, buffer, config, attribList);

        public static bool MakeCurrent(IntPtr display, IntPtr draw, IntPtr read, IntPtr context)
            => eglMakeCurrent(display, draw, read, context);

        public static IntPtr GetProcAddress(string procName) => eglGetProcAddress(procName);

        /// <summary>
        /// Two-step lookup: the EGLDevice from the display, then the ID3D11Device from that
        /// EGLDevice. It returns zero if either query fails.
        /// </summary>
        public static IntPtr GetD3D11Device(IntPtr display)
        {
            // First get the EGLDevice
            if (!eglQueryDisplayAttribEXT(display, EGL_DEVICE_EXT, out IntPtr device))
            {
                return IntPtr.Zero;
            }

            // Then get D3D11 device from device
            if (!eglQueryDeviceAttribEXT(device, EGL_D3D11_DEVICE_ANGLE, out IntPtr d3dDevice))
            {
                return IntPtr.Zero;
            }

            return d3dDevice;
        }

        public static bool DestroyContext(IntPtr display, IntPtr context) => eglDestroyContext(display, context);
        public static bool DestroySurface(IntPtr display, IntPtr surface) => eglDestroySurface(display, surface);
        public static bool Terminate(IntPtr display) => eglTerminate(display);
        public static int GetError() => eglGetError();

        /// <summary>
        /// Returns null when EGL returns no string, which Initialize treats as missing extensions.
        /// The text is copied as ANSI, and the native buffer stays owned by EGL.
        /// </summary>
        public static string QueryString(IntPtr display, int name)
        {
            IntPtr ptr = eglQueryString(display, name);
            if (ptr == IntPtr.Zero) return null;
            return Marshal.PtrToStringAnsi(ptr);
        }
    }

    /// <summary>
    /// OpenGL ES 2.0/3.0 functions from ANGLE.
    /// </summary>
    internal static class GL
    {
        /// <summary>
        /// GLES calls go to the context that EGL made current on the calling thread.
        /// </summary>
        private const string LibGLESv2 = "libGLESv2.dll";

        /// <summary>
        /// `ref uint` passes the address of one value, so these generate wrappers fit an n of 1.
        /// </summary>
        [DllImport(LibGLESv2, CallingConvention = CallingConvention.Cdecl)]
        private static extern void glGenFramebuffers(int n, ref uint framebuffers);

        [DllImport(LibGLESv2, CallingConvention = CallingConvention.Cdecl)]
        private static extern void glBindFramebuffer(uint target, uint framebuffer);

        [DllImport(LibGLESv2, CallingConvention = CallingConvention.Cdecl)]
        private static extern void glGenTextures(int n, ref uint textures);

        [DllImport(LibGLESv2, CallingConvention = CallingConvention.Cdecl)]
        private static extern void glBindTexture(uint target, uint texture);

        [DllImport(LibGLESv2, CallingConvention = CallingConvention.Cdecl)]
        private static extern void glFramebufferTexture2D(uint target, uint attachment, uint textarget, uint texture, int level);

        [DllImport(LibGLESv2, CallingConvention = CallingConvention.Cdecl)]
        private static extern uint glCheckFramebufferStatus(uint target);

        [DllImport(LibGLESv2, CallingConvention = CallingConvention.Cdecl)]
        private static extern void glFinish();

        public static void GenFramebuffers(int n, ref uint framebuffers) => glGenFramebuffers(n, ref framebuffers);
        public static void BindFramebuffer(uint target, uint framebuffer) => glBindFramebuffer(target, framebuffer);
        public static void GenTextures(int n, ref uint textures) => glGenTextures(n, ref textures);
        public static void BindTexture(uint target, uint texture) => glBindTexture(target, texture);
        public static void FramebufferTexture2D(uint target, uint attachment, uint textarget, uint texture, int level)
            => glFramebufferTexture2D(target, attachment, textarget, texture, level);
        public static uint CheckFramebufferStatus(uint target) => glCheckFramebufferStatus(target);
        public static void Finish() => glFinish();

        /// <summary>
        /// Standard GLES enum values that go with the framebuffer and texture wrappers above.
        /// </summary>
        public const uint GL_FRAMEBUFFER = 0x8D40;
        public const uint GL_COLOR_ATTACHMENT0 = 0x8CE0;
        public const uint GL_TEXTURE_2D = 0x0DE1;
        public const uint GL_FRAMEBUFFER_COMPLETE = 0x8CD5;
    }
}
