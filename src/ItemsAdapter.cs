/*
 * Binds a list of Item objects to ListView rows, filling each row's title and formatted value.
 * While doing so, it shrinks the font sizes held as statics on MainActivity until the text fits
 * MainActivity.MaxTextWidth. The adapter shows the list object it was given, so items changed
 * elsewhere appear on the next redraw. RefreshValue lets code off the UI thread request that
 * redraw.
 */
using System.Collections.Generic;
using System.Text;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Graphics;

namespace MW_App
{
    public class ItemsAdapter : BaseAdapter<Item>
    {
        private Context mContext;
        private int mRowLayout;
        private List<Item> mItems;

        public override int Count
        {
            get { return mItems.Count; }
        }

        public override Item this[int position] { get { return mItems[position]; } }

        /// <summary>
        /// Stores the list object itself, so contents added or changed by the caller show on the
        /// next redraw. A later reassignment of the caller's variable is not seen.
        /// </summary>
        public ItemsAdapter(Context context, int rowLayout, ref List<Item> items)
        {
            mRowLayout = rowLayout;
            mItems = items;
            mContext = context;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Reuses a recycled row when the ListView offers one and inflates the row layout only
            // otherwise.
            View row = convertView;
            if (row == null)
            {
                row = LayoutInflater.From(mContext).Inflate(mRowLayout, parent, false);
            }

            TextView txtHeader = row.FindViewById<TextView>(Resource.Id.txtHeader);
            txtHeader.Text = mContext.GetString(mItems[position].Header);
            txtHeader.SetTextSize (Android.Util.ComplexUnitType.Px, MainActivity.HeaderFontsize);

            TextView txtValue = row.FindViewById<TextView>(Resource.Id.txtValue);
            txtValue.Text = mItems[position].ValueString;
            txtValue.SetTextSize (Android.Util.ComplexUnitType.Px, MainActivity.ValueFontsize);

            txtHeader.SetTextSize (Android.Util.ComplexUnitType.Px, MainActivity.HeaderFontsize);
            // The font sizes are static and only ever decrease here, by 1 px per step down to a
            // floor of 10. The widest title across all rows therefore sets the size for every row.
            // MainActivity puts them back to 200 when the list width changes. Example: a title
            // measuring 520 px against a width of 480 shrinks step by step until it measures 480
            // or less.
            while ((MainActivity.HeaderFontsize > 10) && (((txtHeader.Paint.MeasureText (mContext.GetString (mItems [position].Header))) > MainActivity.MaxTextWidth)))
            {
                MainActivity.HeaderFontsize--;
                txtHeader.SetTextSize (Android.Util.ComplexUnitType.Px, MainActivity.HeaderFontsize);
            };

            txtValue.SetTextSize (Android.Util.ComplexUnitType.Px, MainActivity.ValueFontsize);
            // The value also keeps shrinking while it wraps onto more than one line, not only
            // while it is wider than MaxTextWidth.
            while ((MainActivity.ValueFontsize > 10) && ((txtValue.Paint.MeasureText (mItems [position].ValueString) > MainActivity.MaxTextWidth) || (txtValue.LineCount > 1)))
            {
                MainActivity.ValueFontsize--;
                txtValue.SetTextSize (Android.Util.ComplexUnitType.Px, MainActivity.ValueFontsize);
            };


            return row;
        }





        /// <summary>
        /// Posts NotifyDataSetChanged to the application's main synchronization context, so a
        /// thread that may not touch views can still trigger a redraw.
        /// </summary>
        public void RefreshValue()
        {
            Application.SynchronizationContext.Post(_ =>
            {
                NotifyDataSetChanged();
            }, null);
        }
    }
}
