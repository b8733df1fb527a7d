// Plays Rhino's part for SmartPieMenu: loads the plug-in with the settings folder given as argument, opens a
// document, then reads standard input one line at a time and does it (see README, "Start").
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.PlugIns;
using RhinoPlugin.Plugin;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: RhinoHost <settings folder>");
    return 2;
}

// Path.GetFullPath resolves a relative settings folder against the current directory before the
// plug-in gets it.
var plugIn = PlugIn.Load(typeof(RhinoRadialMenuGpuPlugin), Path.GetFullPath(args[0]));
var document = RhinoDoc.New();
Console.WriteLine($"loaded SmartPieMenu, document {document.RuntimeSerialNumber} open");

string? line;
// The loop ends when standard input ends (ReadLine gives null); control then falls through to the
// shutdown after the loop.
while ((line = Console.ReadLine()) != null)
{
    // RemoveEmptyEntries makes runs of spaces count as one separator, so a blank or all-space line
    // gives no words and is skipped.
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    try
    {
        switch (words[0])
        {
            case "select":
                var doc = RhinoDoc.ActiveDoc!;
                doc.Objects.UnselectAll();
                // Each word after "select" is parsed case-insensitively as an ObjectType name, so
                // "select curve Mesh" adds two objects and selects both; a word that names no
                // ObjectType throws ArgumentException in the middle of ToList, which is reported
                // below, and nothing is selected.
                var added = words.Skip(1).Select(name => doc.Objects.Add(Enum.Parse<ObjectType>(name, true))).ToList();
                doc.Objects.Select(added.Select(o => o.Id));
                Console.WriteLine($"selected {added.Count} object(s)");
                break;
            case "move":
                // Point reads words[1] and words[2] as floats: a missing word throws
                // IndexOutOfRangeException and a bad number throws FormatException, and both are
                // reported below.
                Desktop.MoveMouse(Point(words));
                Console.WriteLine($"mouse at {Mouse.Position.X} {Mouse.Position.Y}");
                break;
            case "click":
                // Words from the fourth on are optional. The first of them picks the button
                // (Right, Middle, otherwise Primary), and all of them are also folded into the
                // modifiers, so "click 100 200 Right Shift" presses the alternate button with
                // Shift; words that match nothing add no keys.
                var button = words.Skip(3).FirstOrDefault() switch
                {
                    "Right" => MouseButtons.Alternate,
                    "Middle" => MouseButtons.Middle,
                    _ => MouseButtons.Primary
                };
                var modifiers = words.Skip(3).Aggregate(Keys.None, (keys, word) => keys | word switch
                {
                    "Shift" => Keys.Shift,
                    "Control" => Keys.Control,
                    "Alt" => Keys.Alt,
                    "Command" => Keys.Application,
                    _ => Keys.None
                });
                // A press and then a release at the same point make one click.
                Desktop.Press(Point(words), button, modifiers);
                Desktop.Release(Point(words), button, modifiers);
                Console.WriteLine($"clicked {button} at {words[1]} {words[2]}");
                break;
            case "wait":
                // The number is in milliseconds; a missing or bad number is reported like any
                // other input error.
                Desktop.RunUiLoop(int.Parse(words[1]));
                break;
            case "shot":
                Desktop.SaveScreenshot(words[1]);
                Console.WriteLine($"saved {words[1]} ({Desktop.Windows.Count} visible window(s))");
                break;
            case "newdoc":
                Console.WriteLine($"document {RhinoDoc.New().RuntimeSerialNumber} open");
                break;
            case "closedoc":
                var closing = RhinoDoc.ActiveDoc!;
                closing.Close();
                Console.WriteLine($"document {closing.RuntimeSerialNumber} closed");
                break;
            case "quit":
                plugIn.Shutdown();
                Console.WriteLine("plug-in shut down");
                // Returning here ends the program at once, so the shutdown after the loop does not
                // run a second time.
                return 0;
            default:
                // Any other first word is run as a command by that name, and its result is
                // printed.
                Console.WriteLine($"{words[0]}: {Command.Run(words[0])}");
                break;
        }
    }
    catch (Exception e) when (e is FormatException or ArgumentException or IndexOutOfRangeException or NullReferenceException)
    {
        // Only these four exception types are reported, after which the next line is read; any
        // other exception ends the host. The null-reference case covers select and closedoc when
        // there is no active document.
        Console.WriteLine($"cannot do '{line}': {e.Message}");
    }
}

plugIn.Shutdown();
return 0;

static PointF Point(string[] words) => new(float.Parse(words[1]), float.Parse(words[2]));
