/*
 * Starts a .NET program as a child process through the dotnet host, collects its standard output
 * in a background callback, and lets tests type lines into it and block until expected text
 * appears. Every output line is kept, and lines are also gathered into screens, each ending at a
 * "====" line. One lock on the line list guards all output state, and the output callback pulses
 * that lock so that waiting calls recheck at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MW_App.Tests
{
    /// <summary>
    /// A program started as the README starts it: MW_App on the Android stand-in, with its own
    /// preferences folder, or the wagon stand-in. Its output lines, the screens it prints, and the
    /// lines typed into it.
    /// </summary>
    sealed class Started : IDisposable
    {
        readonly Process process;
        readonly List<string> lines = new List<string>();
        /// <summary>
        /// Screen texts closed by a "====" line, oldest first; the marker itself goes into lines
        /// but not into any screen.
        /// </summary>
        readonly List<string> screens = new List<string>();
        /// <summary>
        /// Lines received since the last marker that are not yet part of a screen.
        /// </summary>
        readonly StringBuilder current = new StringBuilder();

        public static Started App(string preferences)
        {
            return new Started("Start.dll", "--prefs", preferences, "--width", "480");
        }

        public static Started Wagon(params string[] settings)
        {
            return new Started("Wagon.dll", settings);
        }

        public static string NewPreferences()
        {
            // Each call makes a new, empty folder, so the app started with it has no stored
            // preferences.
            return Directory.CreateTempSubdirectory("mw_app").FullName;
        }

        /// <summary>
        /// The shared preferences that the app stored in that folder.
        /// </summary>
        public static JsonElement Stored(string preferences)
        {
            // Throws if the app has not yet written preferences.json to that folder.
            return JsonDocument.Parse(File.ReadAllText(Path.Combine(preferences, "preferences.json"))).RootElement;
        }

        Started(string program, params string[] settings)
        {
            // Standard input and output are redirected; standard error is not captured.
            var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            // The program is looked up beside the test assembly, so it must be copied into the
            // test output folder.
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, program));
            foreach (string setting in settings)
            {
                info.ArgumentList.Add(setting);
            }
            process = Process.Start(info);
            process.OutputDataReceived += (sender, e) =>
            {
                lock (lines)
                {
                    // A null line marks the end of the output stream and is not recorded.
                    if (e.Data == null) return;
                    lines.Add(e.Data);
                    if (e.Data != "====") current.AppendLine(e.Data);
                    else
                    {
                        screens.Add(current.ToString());
                        current.Clear();
                    }
                    // Wakes any Wait call blocked on the same lock so that it rechecks at once.
                    Monitor.PulseAll(lines);
                }
            };
            process.BeginOutputReadLine();
        }

        public int Screens { get { lock (lines) return screens.Count; } }

        public void Send(params string[] typed)
        {
            foreach (string line in typed)
            {
                process.StandardInput.WriteLine(line);
            }
        }

        /// <summary>
        /// Waits until the newest screen shows every given text, and returns it.
        /// </summary>
        public string WaitFor(params string[] texts)
        {
            return WaitFor(screen => texts.All(screen.Contains), string.Join(", ", texts));
        }

        public string WaitFor(Func<string, bool> shows, string what)
        {
            // Only the newest screen counts, so a match on an older screen that is followed by a
            // newer screen without the text keeps waiting.
            return Wait(() => screens.Count > 0 && shows(screens[^1]) ? screens[^1] : null, what);
        }

        /// <summary>
        /// Waits until a printed line holds the text.
        /// </summary>
        public void WaitForLine(string text)
        {
            // Any line ever printed matches, so text printed before this call satisfies it at
            // once.
            Wait(() => Printed(text) > 0 ? text : null, text);
        }

        public int Printed(string text)
        {
            lock (lines) return lines.Count(line => line.Contains(text));
        }

        T Wait<T>(Func<T> found, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            lock (lines)
            {
                T result;
                // A null result means not found yet. Monitor.Wait releases the lock so the output
                // callback can add lines, and the 200 ms limit rechecks the 20-second deadline
                // even when nothing is printed.
                while ((result = found()) == null)
                {
                    // The failure message shows the last screen and the last five output lines.
                    if (DateTime.Now > end) throw new Xunit.Sdk.XunitException("nothing shows " + what + "; the last:\n" + screens.LastOrDefault() + string.Join("\n", lines.TakeLast(5)));
                    Monitor.Wait(lines, 200);
                }
                return result;
            }
        }

        public bool Exits()
        {
            // Returns false if the program is still running after 10 seconds.
            return process.WaitForExit(10000);
        }

        public void Dispose()
        {
            // Kills a program that is still running, then waits so it is gone before the next
            // test, since tests in this assembly run one at a time.
            if (!process.HasExited) process.Kill();
            process.WaitForExit();
        }
    }
}
