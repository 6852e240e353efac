/*
 * Supplies calendar hour rows to a list view, giving each row its own height and either showing
 * its hour label and divider line or hiding both. Rows marked empty keep their height but show
 * nothing, so they act as spacers between labelled hours.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DataClasses;
using TaltaTra;

namespace Adapters
{
    public class HoursAdapter:BaseAdapter<AgendaData.CalendarHour>
    {
        Activity context;

        List<AgendaData.CalendarHour> list;
        public HoursAdapter(Activity _context,List<AgendaData.CalendarHour>_list)
        {
            list = _list;
            context = _context;
        }
        public override int Count
        {
            get
            {
                return list.Count;
            }
        }
        public override long GetItemId(int position)
        {
            return position;
        }

        public override AgendaData.CalendarHour this[int position]
        {
            get
            {
                return list[position];
            }

        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            // Reusing convertView spares an inflate per row; whatever state the reused cell
            // carries is overwritten below.
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.calendarHour, parent, false);


            TextView hourTV = view.FindViewById<TextView>(Resource.Id.hourLabel);
            TextView horizontalLine = view.FindViewById<TextView>(Resource.Id.horizontalLine);

            // The stored height is in dip and is converted to pixels for this screen.
            // ActionBar.LayoutParams is a ViewGroup.LayoutParams subtype, so it works as the row's
            // layout parameters.
            var size = new ActionBar.LayoutParams(ViewGroup.LayoutParams.MatchParent, new Tools.UnitsTransformation().IntDipToPixel(context, list[position].height));

            view.LayoutParameters = size;
            // A non-empty row sets its label text and shows the label and line again, since a
            // recycled view may have been hidden by an empty row.
            if (list[position].empty == false)
            {
           
                hourTV.Text = list[position].hour;
                hourTV.Visibility = ViewStates.Visible;
                horizontalLine.Visibility = ViewStates.Visible;
              
                return view;
            }
            else
            {
                // Gone rather than Invisible, so the label and line take no space; the row keeps
                // its height from the layout parameters set above.
                hourTV.Visibility = ViewStates.Gone;
                horizontalLine.Visibility = ViewStates.Gone;
                return view;
            }
         

        }

    }

}
