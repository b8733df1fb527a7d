namespace RadialMenu.Utilities.Loggers;

/// <summary>
/// The named loggers of the application. Each name is the NLog logger name that LoggersManager routes to a file.
/// </summary>
public enum LoggerType
{
    /// <summary>
    /// Each member is its own name, so DEFAULT and Default, or PERF and Perf, are distinct entries.
    /// </summary>
    APP_LOG,
    PERF,
    ANIMATION,
    DRAWING,
    MOUSE_EVENTS,
    MENU_EVENTS,
    AngleEssential,
    Debug,
    Basic,
    INFO,
    Rendering,
    Application,
    ApplicationStorage,
    DEFAULT,
    Default,
    Main,
    All,
    Animation,
    Event,
    HitTest,
    Perf,
    SubmenuPathBuilder,
    UIInteractions,
    UserInterface,
    Window,
    LoggerFile
}
