// Part of the Android stand-in, not Android's own code: the app's resource files under Resources/,
// found by the names and numbers of its Resource class (Resource.Designer.cs).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.App
{
    internal class Resources
    {
        internal const string Android = "http://schemas.android.com/apk/res/android";

        readonly string folder;
        readonly Dictionary<int, string> names = new Dictionary<int, string>();
        readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        readonly Dictionary<string, XElement> values = new Dictionary<string, XElement>();

        internal Resources(Assembly app, string folder)
        {
            this.folder = folder;
            foreach (System.Type type in app.GetTypes().Single(t => t.Name == "Resource").GetNestedTypes())
            {
                foreach (FieldInfo field in type.GetFields())
                {
                    int id = (int)field.GetValue(null);
                    names[id] = field.Name;
                    ids[type.Name.ToLowerInvariant() + "/" + field.Name] = id;
                }
            }
            foreach (string file in Directory.GetFiles(Path.Combine(folder, "values")))
            {
                foreach (XElement element in XDocument.Load(file).Root.Elements())
                {
                    string kind = element.Name.LocalName == "string-array" ? "array" : element.Name.LocalName;
                    values[kind + "/" + (string)element.Attribute("name")] = element;
                }
            }
        }

        internal string Name(int id)
        {
            return names[id];
        }

        /// <summary>
        /// The number of an id reference such as "@+id/listView1"; 0 for none.
        /// </summary>
        internal int Id(string reference)
        {
            return reference == null ? 0 : ids["id/" + reference.Substring(reference.IndexOf('/') + 1)];
        }

        internal string GetString(int id)
        {
            return values["string/" + names[id]].Value;
        }

        /// <summary>
        /// The text of a "@string/Name" reference; any other text as it is.
        /// </summary>
        internal string Resolve(string text)
        {
            return text != null && text.StartsWith("@string/") ? values[text.Substring(1)].Value : text;
        }

        /// <summary>
        /// The items of a "@array/Name" reference; null for none.
        /// </summary>
        internal string[] Array(string reference)
        {
            return reference == null ? null : values[reference.Substring(1)].Elements("item").Select(item => Resolve(item.Value)).ToArray();
        }

        /// <summary>
        /// The root element of a layout or xml resource file.
        /// </summary>
        internal XElement Load(string kind, int id)
        {
            return XDocument.Load(Directory.GetFiles(Path.Combine(folder, kind), names[id] + ".*").Single()).Root;
        }
    }
}
