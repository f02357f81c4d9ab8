// Stand-in for Android's Android.Content (Xamarin's Mono.Android), not Android's own code: only the
// members that MW_App calls. Shared preferences are kept in a file, so a second start sees them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Android.App;

namespace Android.Content
{
    /// <summary>
    /// Keeps shared preferences as a dictionary of JSON values, loaded from the file at start; an
    /// Editor gathers changes, then writes them into the dictionary and the whole file under the
    /// dictionary's lock.
    /// </summary>
    public class Context
    {
        public const string WifiService = "wifi";

        public string GetString(int resId)
        {
            return Host.Resources.GetString(resId);
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);
        string GetString(string key, string defValue);
        ICollection<string> GetStringSet(string key, ICollection<string> defValues);
        int GetInt(string key, int defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        void Apply();
    }

    /// <summary>
    /// The default shared preferences: every value as JSON in preferences.json of the given folder.
    /// </summary>
    internal class SharedPreferences : ISharedPreferences
    {
        readonly string file;
        readonly Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();

        internal SharedPreferences(string folder)
        {
            Directory.CreateDirectory(folder);
            file = Path.Combine(folder, "preferences.json");
            if (File.Exists(file))
            {
                values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file));
            }
        }

        internal bool Contains(string key)
        {
            lock (values) return values.ContainsKey(key);
        }

        T Get<T>(string key, T defValue)
        {
            lock (values) return values.TryGetValue(key, out JsonElement value) ? value.Deserialize<T>() : defValue;
        }

        public bool GetBoolean(string key, bool defValue) { return Get(key, defValue); }
        public string GetString(string key, string defValue) { return Get(key, defValue); }
        public ICollection<string> GetStringSet(string key, ICollection<string> defValues) { return Get(key, defValues); }
        public int GetInt(string key, int defValue) { return Get(key, defValue); }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences preferences;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();

            internal Editor(SharedPreferences preferences)
            {
                this.preferences = preferences;
            }

            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) { changes[key] = values; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor PutInt(string key, int value) { changes[key] = value; return this; }

            /// <summary>
            /// Stores the changes in memory and in the file, which is replaced whole.
            /// </summary>
            public void Apply()
            {
                lock (preferences.values)
                {
                    foreach (KeyValuePair<string, object> change in changes)
                    {
                        preferences.values[change.Key] = JsonSerializer.SerializeToElement(change.Value);
                    }
                    // Android's apply updates memory at once and writes to disk in the background,
                    // but this stub writes the file before Apply returns. It writes to a .new file
                    // first, then moves it over the old one.
                    File.WriteAllText(preferences.file + ".new", JsonSerializer.Serialize(preferences.values));
                    File.Move(preferences.file + ".new", preferences.file, true);
                }
                changes.Clear();
            }
        }
    }
}
