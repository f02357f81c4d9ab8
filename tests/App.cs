using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MW_App.Tests
{
    /// <summary>
    /// MW_App started on the Android stand-in as the README starts it, with its own preferences
    /// folder: the screens it prints and the commands typed into it.
    /// </summary>
    sealed class App : IDisposable
    {
        readonly Process process;
        readonly List<string> screens = new List<string>();
        readonly StringBuilder current = new StringBuilder();

        public App(string preferences)
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Start.dll"), "--prefs", preferences, "--width", "480" })
            {
                info.ArgumentList.Add(arg);
            }
            process = Process.Start(info);
            process.OutputDataReceived += (sender, e) =>
            {
                lock (screens)
                {
                    if (e.Data == "====")
                    {
                        screens.Add(current.ToString());
                        current.Clear();
                        Monitor.PulseAll(screens);
                    }
                    else if (e.Data != null) current.AppendLine(e.Data);
                }
            };
            process.BeginOutputReadLine();
        }

        public static string NewPreferences()
        {
            return Directory.CreateTempSubdirectory("mw_app").FullName;
        }

        public int Screens { get { lock (screens) return screens.Count; } }

        public void Send(params string[] lines)
        {
            foreach (string line in lines)
            {
                process.StandardInput.WriteLine(line);
            }
        }

        /// <summary>
        /// Waits until the newest screen shows every given text, and returns it.
        /// </summary>
        public string WaitFor(params string[] texts)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            lock (screens)
            {
                while (screens.Count == 0 || !texts.All(screens[^1].Contains))
                {
                    if (DateTime.Now > end) throw new Xunit.Sdk.XunitException("no screen shows " + string.Join(", ", texts) + "; the last:\n" + screens.LastOrDefault());
                    Monitor.Wait(screens, 200);
                }
                return screens[^1];
            }
        }

        public bool Exits()
        {
            return process.WaitForExit(10000);
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
        }
    }
}
