// Stand-in for Android's Android.Widget (Xamarin's Mono.Android), not Android's own code: only the
// members that MW_App calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public enum BufferType { Normal }

        public string Text { get; set; }

        public Paint Paint { get; } = new Paint();

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            Paint.TextSize = size;
        }

        /// <summary>
        /// The text wraps at the screen's width.
        /// </summary>
        public int LineCount { get { return Math.Max(1, (int)Math.Ceiling(Paint.MeasureText(Text ?? "") / Host.ScreenWidth)); } }

        internal override string Render()
        {
            return OnClick == null ? Text + " (" + Paint.TextSize + " px)" : "[" + Host.Resources.Name(Id) + ": " + Text + "]";
        }
    }

    public class EditText : TextView
    {
        public void SetText(string text, BufferType type)
        {
            Text = text;
        }

        /// <summary>
        /// The screen shows no cursor, so where it stands changes nothing.
        /// </summary>
        public void SetSelection(int index)
        {
        }

        public int Length()
        {
            return Text == null ? 0 : Text.Length;
        }
    }

    public class Button : TextView
    {
    }

    public class AdapterView : ViewGroup
    {
        public class ItemClickEventArgs : EventArgs
        {
            internal ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            internal ItemLongClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }

    public class ListView : AdapterView
    {
        readonly List<View> rows = new List<View>();
        BaseAdapter adapter;
        bool changed;

        public BaseAdapter Adapter
        {
            get { return adapter; }
            set
            {
                adapter = value;
                adapter.Changed += () => changed = true;
                changed = true;
            }
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        /// <summary>
        /// After a new width or a change of the adapter's data the rows are laid out again from the
        /// adapter, each row's view handed back to it for reuse.
        /// </summary>
        internal override void Layout(int width)
        {
            bool resized = width != Width;
            base.Layout(width);
            if (adapter == null || !(changed || resized)) return;
            changed = false;
            rows.RemoveRange(Math.Min(adapter.Count, rows.Count), Math.Max(0, rows.Count - adapter.Count));
            for (int i = 0; i < adapter.Count; i++)
            {
                View row = adapter.GetView(i, i < rows.Count ? rows[i] : null, this);
                if (i < rows.Count) rows[i] = row; else rows.Add(row);
            }
        }

        internal override string Render()
        {
            return string.Join("\n", rows.Select((row, i) => "row " + i + ": " + string.Join(" | ", row.Tree().Select(view => view.Render()).Where(line => line != null))));
        }

        /// <summary>
        /// A tap or long press on a row; false when there is no such row.
        /// </summary>
        internal bool Touch(int position, bool longPress)
        {
            if (position < 0 || position >= rows.Count) return false;
            if (longPress) ItemLongClick?.Invoke(this, new ItemLongClickEventArgs(position));
            else ItemClick?.Invoke(this, new ItemClickEventArgs(position));
            return true;
        }
    }

    public abstract class BaseAdapter
    {
        internal event Action Changed;

        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        /// <summary>
        /// The lists that show this adapter lay their rows out again in the next layout pass.
        /// </summary>
        public void NotifyDataSetChanged()
        {
            Changed?.Invoke();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }
}
