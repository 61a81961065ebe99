/*
 * Runs a console session over a GameHost: it starts the game, prints whether the start finished
 * and then the first screen, and reads one command per line. Each line is trimmed and split into a
 * lower-cased verb and the rest of the line as its argument, then handed to the matching host
 * method. The quit command and the end of input both call Quit.
 */
using System;
using System.Globalization;

namespace IdleMarket.Example
{
    /// <summary>
    /// Starts the game and reads typed commands: advance SECONDS, background SECONDS, press BUTTON,
    /// tap OBJECT, screen, quit.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var host = new GameHost();
            host.Start();
            Console.WriteLine(host.Started ? "Game started." : "The game did not finish starting.");
            Console.Write(host.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // With a count of two, everything after the first space stays one argument. A
                // blank line gives no words and falls to the empty case.
                string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                string argument = words.Length > 1 ? words[1] : "";
                switch (words.Length > 0 ? words[0].ToLowerInvariant() : "")
                {
                    case "advance":
                        // The number is parsed in invariant culture, so "1.5" is read the same on
                        // any locale. Text that does not parse throws out of Main.
                        host.Advance(float.Parse(argument, CultureInfo.InvariantCulture));
                        Console.WriteLine($"advanced {argument} s");
                        break;
                    case "background":
                        host.Background(double.Parse(argument, CultureInfo.InvariantCulture));
                        Console.WriteLine($"back after {argument} s away");
                        break;
                    case "press":
                        Console.WriteLine(host.Press(argument) ? "pressed " + argument : "no button " + argument);
                        break;
                    case "tap":
                        Console.WriteLine(host.Tap(argument) ? "tapped " + argument : "no object " + argument);
                        break;
                    case "screen":
                        Console.Write(host.Screen());
                        break;
                    case "quit":
                        host.Quit();
                        Console.WriteLine("bye");
                        return;
                    case "":
                        break;
                    default:
                        Console.WriteLine("commands: advance SECONDS, background SECONDS, press BUTTON, tap OBJECT, screen, quit");
                        break;
                }
            }
            // When ReadLine returns null at the end of input, the game still gets its pause and
            // quit.
            host.Quit();
        }
    }
}
