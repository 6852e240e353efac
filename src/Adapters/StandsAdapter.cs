/*
 * Lists map stands by number and name and lets a tap select that stand on the map. A tap goes
 * through the shared Map state: it selects the stand in Map.selectedArea on the current map only
 * while no pop-up is flagged as open, and then sets that flag.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using DataClasses;
using TaltaTra;
using static TaltaTra.MainScreen;

namespace Adapters
{
    public class StandsAdapter : BaseAdapter<CompleteMapInfo.Stand>
    {
        Activity context;

        List<CompleteMapInfo.Stand> list;

        List<Button> myButtons;
        public StandsAdapter(Activity _context, List<CompleteMapInfo.Stand> _list, List<Button> _myButtons)
        {
            list = _list;
            context = _context;
            myButtons = _myButtons;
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

        public override CompleteMapInfo.Stand this[int position]
        {
            get
            {
                return list[position];
            }

        }


        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;

            // Inflated fresh for each row, so the click handler below is attached once per view.
            view = context.LayoutInflater.Inflate(Resource.Layout.standCell, parent, false);
            CompleteMapInfo.Stand item = this[position];



            TextView IDTextView = view.FindViewById<TextView>(Resource.Id.standID);

            TextView nameTextView = view.FindViewById<TextView>(Resource.Id.standName);

            // The number shown is the ID plus one: an ID of 3 is shown as "4".
            IDTextView.Text = (Convert.ToInt32(list[position].ID) + 1).ToString();
            nameTextView.Text = list[position].name;


            
            view.Click += (sender, e) =>
            {

                if (!Map.popUpUp)
                {
                    Map.currentIMap.SelectStand(item.ID, Map.selectedArea);
                }
                // The flag is set even when a pop-up was already open, so further taps select
                // nothing while it stays true.
                Map.popUpUp = true;
            };
            return view;
        }
    }
}
