// The device part of the Android stand-in, not Android's own code: it launches the app's
// MainLauncher activity, runs the one UI thread, prints the screen as text whenever it changes and
// turns typed lines into the user's touches. End of input ends the app.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Net.Wifi;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using Java.Interop;

namespace Android.App
{
    public static class Host
    {
        internal static readonly UiThread Ui = new UiThread();
        internal static readonly WifiManager Wifi = new WifiManager();
        internal static Resources Resources;
        internal static SharedPreferences Preferences;
        internal static AlertDialog Dialog;
        internal static int ScreenWidth = 480;
        static Activity activity;
        static string screen;

        /// <summary>
        /// Starts the app. Settings: --prefs DIR, the folder of the shared preferences; --width PX,
        /// the screen's width.
        /// </summary>
        public static void Run(Assembly app, string[] args)
        {
            string preferences = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MW_App");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--prefs") preferences = args[i + 1];
                if (args[i] == "--width") ScreenWidth = int.Parse(args[i + 1]);
            }
            Resources = new Resources(app, Path.Combine(AppContext.BaseDirectory, "Resources"));
            Preferences = new SharedPreferences(preferences);
            Type launcher = app.GetTypes().Single(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Ui.Post(_ =>
            {
                activity = (Activity)Activator.CreateInstance(launcher);
                activity.Create();
            }, null);
            new Thread(ReadCommands) { IsBackground = true }.Start();
            Ui.Loop(Draw);
        }

        static void ReadCommands()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string command = line;
                Ui.Post(_ => Command(command), null);
            }
            Ui.Post(_ => Environment.Exit(0), null);
        }

        static void Command(string line)
        {
            string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            string verb = words.Length > 0 ? words[0] : "", name = words.Length > 1 ? words[1] : null;
            View[] views = activity.Content.Tree().ToArray();
            if (Dialog != null && verb != "ok" && verb != "cancel" && verb != "back")
            {
                Console.WriteLine("a dialog is open: ok, cancel or back");
                return;
            }
            switch (verb)
            {
                case "tap":
                case "long":
                    ListView list = views.OfType<ListView>().FirstOrDefault();
                    if (list == null || !int.TryParse(name, out int row) || !list.Touch(row, verb == "long")) Console.WriteLine("no row " + name);
                    break;
                case "click":
                    View view = views.FirstOrDefault(v => v.Id != 0 && Resources.Name(v.Id) == name);
                    MethodInfo method = activity.GetType().GetMethods().FirstOrDefault(m => view?.OnClick != null && m.GetCustomAttribute<ExportAttribute>()?.Name == view.OnClick);
                    if (method == null) Console.WriteLine("nothing to click: " + name);
                    else method.Invoke(activity, new object[] { view });
                    break;
                case "pref":
                    Preference preference = views.OfType<PreferenceScreenView>().SelectMany(v => v.Preferences).FirstOrDefault(p => p.Key == name);
                    if (preference == null) Console.WriteLine("no preference " + name);
                    else preference.Click(words.Length > 2 ? words[2] : null);
                    break;
                case "ok":
                case "cancel":
                    Answer(verb == "ok");
                    break;
                case "back":
                    if (Dialog == null) activity.OnBackPressed();
                    else if (Dialog.Cancelable) Dialog = null;
                    break;
                default:
                    Console.WriteLine("commands: tap ROW, long ROW, click ID, pref KEY [VALUE], ok, cancel, back");
                    break;
            }
        }

        /// <summary>
        /// OK or Cancel in the open dialog: it closes and that button's handler runs.
        /// </summary>
        internal static void Answer(bool positive)
        {
            AlertDialog dialog = Dialog;
            if (dialog == null) return;
            Dialog = null;
            (positive ? dialog.Positive : dialog.Negative)?.Invoke(dialog, new DialogClickEventArgs());
        }

        /// <summary>
        /// Lays the screen out at its width and prints it when it has changed, ended by a line "====".
        /// </summary>
        static void Draw()
        {
            if (activity?.Content == null) return;
            View[] views = activity.Content.Tree().ToArray();
            foreach (View view in views)
            {
                view.Layout(ScreenWidth);
            }
            if (Ui.Pending) return;
            string text = "Wi-Fi " + (Wifi.Enabled ? "on" : "off") + "\n"
                + string.Concat(views.Select(view => view.Render()).Where(line => line != null).Select(line => line + "\n"));
            if (Dialog != null)
            {
                text += "dialog " + Dialog.Title + ": " + Dialog.Message + (Dialog.Box == null ? "" : " [" + Dialog.Box.Text + "]")
                    + " (ok: " + (Dialog.PositiveText ?? "-") + ", cancel: " + (Dialog.NegativeText ?? "-") + ")\n";
            }
            if (text == screen) return;
            screen = text;
            Console.Write(screen + "====\n");
        }
    }

    /// <summary>
    /// The one UI thread: posted work runs on it in order, and after each piece that leaves nothing
    /// waiting the screen is drawn.
    /// </summary>
    internal sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        Thread thread;
        bool quit;

        internal bool Pending { get { return queue.Count > 0; } }

        public override void Post(SendOrPostCallback callback, object state)
        {
            queue.Add(() => callback(state));
        }

        /// <summary>
        /// Runs the action at once on the UI thread, else posts it there.
        /// </summary>
        internal void Run(Action action)
        {
            if (Thread.CurrentThread == thread) action();
            else queue.Add(action);
        }

        internal void Quit()
        {
            quit = true;
        }

        internal void Loop(Action draw)
        {
            thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            while (!quit)
            {
                queue.Take()();
                if (!quit && !Pending) draw();
            }
        }

        /// <summary>
        /// Runs what is posted, for a caller without the loop.
        /// </summary>
        internal void RunPending()
        {
            while (queue.TryTake(out Action action)) action();
        }
    }
}
