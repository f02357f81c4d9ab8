// Stand-in for the smaller parts of Android (Xamarin's Mono.Android) that MW_App calls, not
// Android's own code: only the members it uses.
using System;

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0 }
}

namespace Android.Graphics
{
    public class Paint
    {
        internal float TextSize = 12;

        /// <summary>
        /// Each character is half the text size wide.
        /// </summary>
        public float MeasureText(string text)
        {
            return text.Length * TextSize / 2;
        }
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager
    {
        internal bool Enabled;

        public bool SetWifiEnabled(bool enabled)
        {
            Enabled = enabled;
            return true;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// The app's resource ids are its own numbers here; nothing is renumbered.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Java.Interop
{
    /// <summary>
    /// Names the method that a layout's android:onClick calls.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
