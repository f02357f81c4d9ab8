// Stand-in for Android's Android.Views (Xamarin's Mono.Android), not Android's own code: only the
// members that MW_App calls. Layouts are read from the app's own resource files.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Widget;

namespace Android.Views
{
    public class View
    {
        internal int Id;

        /// <summary>
        /// The activity method that android:onClick names.
        /// </summary>
        internal string OnClick;

        public int Width { get; private set; }

        public event EventHandler<LayoutChangeEventArgs> LayoutChange;

        public class LayoutChangeEventArgs : EventArgs
        {
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)Tree().FirstOrDefault(view => view.Id == id);
        }

        /// <summary>
        /// This view and all below it, in layout order.
        /// </summary>
        internal virtual IEnumerable<View> Tree()
        {
            yield return this;
        }

        /// <summary>
        /// The layout pass: a new width raises LayoutChange.
        /// </summary>
        internal virtual void Layout(int width)
        {
            if (width != Width)
            {
                Width = width;
                LayoutChange?.Invoke(this, new LayoutChangeEventArgs());
            }
        }

        /// <summary>
        /// The view's line on the printed screen, or null when it shows nothing.
        /// </summary>
        internal virtual string Render()
        {
            return OnClick == null ? null : "[" + Host.Resources.Name(Id) + "]";
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        internal void AddView(View child)
        {
            children.Add(child);
        }

        internal override IEnumerable<View> Tree()
        {
            return base.Tree().Concat(children.SelectMany(child => child.Tree()));
        }
    }

    public class LayoutInflater
    {
        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater();
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View view = Create(Host.Resources.Load("layout", resource));
            if (!attachToRoot) return view;
            root.AddView(view);
            return root;
        }

        static View Create(XElement element)
        {
            XNamespace android = Resources.Android;
            string type = element.Name.LocalName;
            View view = type switch
            {
                "ListView" => new ListView(),
                "Button" => new Button(),
                "TextView" => new TextView(),
                _ => type.EndsWith("Layout") ? new ViewGroup() : new View()
            };
            view.Id = Host.Resources.Id((string)element.Attribute(android + "id"));
            view.OnClick = (string)element.Attribute(android + "onClick");
            if (view is TextView text) text.Text = Host.Resources.Resolve((string)element.Attribute(android + "text"));
            foreach (XElement child in element.Elements())
            {
                ((ViewGroup)view).AddView(Create(child));
            }
            return view;
        }
    }
}
