// Stand-in for Android's Android.Preferences (Xamarin's Mono.Android), not Android's own code: only
// the members that MW_App calls. Each preference keeps its value in the default shared preferences.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return Host.Preferences;
        }
    }

    public class PreferenceFragment : Fragment
    {
        readonly List<Preference> preferences = new List<Preference>();

        /// <summary>
        /// Reads the preference screen from the app's xml resource. A preference with a default
        /// value and nothing stored yet stores its default, as on Android.
        /// </summary>
        public void AddPreferencesFromResource(int preferencesResId)
        {
            XNamespace android = Resources.Android;
            foreach (XElement element in Host.Resources.Load("xml", preferencesResId).Descendants())
            {
                Preference preference = element.Name.LocalName switch
                {
                    "EditTextPreference" => new EditTextPreference(),
                    "CheckBoxPreference" => new CheckBoxPreference(),
                    "ListPreference" => new ListPreference(),
                    "MultiSelectListPreference" => new MultiSelectListPreference(),
                    _ => new Preference()
                };
                preference.Key = (string)element.Attribute(android + "key");
                preference.Title = Host.Resources.Resolve((string)element.Attribute(android + "title"));
                preference.Entries = Host.Resources.Array((string)element.Attribute(android + "entries"));
                preference.EntryValues = Host.Resources.Array((string)element.Attribute(android + "entryValues"));
                string defaultValue = (string)element.Attribute(android + "defaultValue");
                if (defaultValue != null && !Host.Preferences.Contains(preference.Key))
                {
                    preference.Stored = preference.Parse(defaultValue);
                }
                preferences.Add(preference);
            }
        }

        public Preference FindPreference(string key)
        {
            return preferences.Find(preference => preference.Key == key);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return new PreferenceScreenView(preferences);
        }
    }

    /// <summary>
    /// The settings list on the screen: a line a preference.
    /// </summary>
    internal class PreferenceScreenView : View
    {
        internal readonly List<Preference> Preferences;

        internal PreferenceScreenView(List<Preference> preferences)
        {
            Preferences = preferences;
        }

        internal override string Render()
        {
            return string.Join("\n", Preferences.Select(p => "pref " + p.Key + ": " + p.Title
                + (p.Shown == null ? "" : " = " + p.Shown) + (p.Summary == null ? "" : " (" + p.Summary + ")")
                + (p.Enabled ? "" : " [disabled]")));
        }
    }

    public class Preference
    {
        internal string Key, Title;
        internal string[] Entries, EntryValues;

        public bool Enabled { get; set; } = true;
        public string Summary { get; set; }

        public event EventHandler<PreferenceClickEventArgs> PreferenceClick;
        public event EventHandler<PreferenceChangeEventArgs> PreferenceChange;

        public class PreferenceClickEventArgs : EventArgs
        {
        }

        public class PreferenceChangeEventArgs : EventArgs
        {
            internal PreferenceChangeEventArgs(object newValue)
            {
                NewValue = newValue;
            }

            public object NewValue { get; }

            /// <summary>
            /// Set false by a handler to refuse the value, which is then not stored.
            /// </summary>
            public bool Handled { get; set; } = true;
        }

        /// <summary>
        /// The stored value; a plain preference has none.
        /// </summary>
        internal virtual object Stored { get { return null; } set { } }

        internal virtual string Shown { get { return Stored?.ToString(); } }

        internal virtual object Parse(string text)
        {
            return text;
        }

        /// <summary>
        /// A touch: the preference's own action (an edit box opens with the stored value, a
        /// checkbox toggles), then PreferenceClick. A typed value then goes into the open edit box
        /// and is confirmed.
        /// </summary>
        internal void Click(string typed)
        {
            if (!Enabled) return;
            OnClick();
            PreferenceClick?.Invoke(this, new PreferenceClickEventArgs());
            if (typed != null && Host.Dialog?.Box != null)
            {
                Host.Dialog.Box.Text = typed;
                Host.Answer(true);
            }
        }

        internal virtual void OnClick()
        {
        }

        /// <summary>
        /// A new value goes through PreferenceChange, which still sees the old state, and is then
        /// stored unless a handler refused it.
        /// </summary>
        internal void Change(object newValue)
        {
            PreferenceChangeEventArgs args = new PreferenceChangeEventArgs(newValue);
            PreferenceChange?.Invoke(this, args);
            if (args.Handled) Stored = newValue;
        }

        /// <summary>
        /// Opens the preference's dialog with the stored value in its edit box and the choices, if
        /// any, as its message; OK changes the value to the box's text.
        /// </summary>
        internal void OpenBox(EditText box)
        {
            box.Text = Shown;
            Host.Dialog = new AlertDialog
            {
                Title = Title,
                Message = Entries == null ? null : string.Join(", ", Entries.Select((entry, i) => EntryValues[i] + " " + entry)),
                Box = box,
                PositiveText = "OK",
                NegativeText = "Cancel",
                Positive = (sender, e) => Change(Parse(box.Text))
            };
        }
    }

    public class EditTextPreference : Preference
    {
        public EditText EditText { get; } = new EditText();

        public string Text
        {
            get { return Host.Preferences.GetString(Key, null); }
            set { Host.Preferences.Edit().PutString(Key, value).Apply(); }
        }

        internal override object Stored { get { return Text; } set { Text = (string)value; } }

        internal override void OnClick()
        {
            OpenBox(EditText);
        }
    }

    public class CheckBoxPreference : Preference
    {
        public bool Checked
        {
            get { return Host.Preferences.GetBoolean(Key, false); }
            set { Host.Preferences.Edit().PutBoolean(Key, value).Apply(); }
        }

        internal override object Stored { get { return Checked; } set { Checked = (bool)value; } }

        internal override object Parse(string text)
        {
            return bool.Parse(text);
        }

        internal override void OnClick()
        {
            Change(!Checked);
        }
    }

    public class ListPreference : Preference
    {
        public string Value
        {
            get { return Host.Preferences.GetString(Key, null); }
            set { Host.Preferences.Edit().PutString(Key, value).Apply(); }
        }

        internal override object Stored { get { return Value; } set { Value = (string)value; } }

        internal override void OnClick()
        {
            OpenBox(new EditText());
        }
    }

    /// <summary>
    /// A multi-select list: its value is a string set, typed as comma-separated entry values.
    /// </summary>
    internal class MultiSelectListPreference : Preference
    {
        internal override object Stored
        {
            get { return Host.Preferences.GetStringSet(Key, null); }
            set { Host.Preferences.Edit().PutStringSet(Key, (ICollection<string>)value).Apply(); }
        }

        internal override string Shown { get { return Stored == null ? null : string.Join(",", (ICollection<string>)Stored); } }

        internal override object Parse(string text)
        {
            return text.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }

        internal override void OnClick()
        {
            OpenBox(new EditText());
        }
    }
}
