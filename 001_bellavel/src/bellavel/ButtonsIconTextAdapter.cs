/*
 * Adapts pairs of resource ids to rows of settings_icon_item_layout: element 0 of each pair is the
 * title string and element 1 the icon drawable.
 */
using System;
using Android.Views;
using Android.Widget;

namespace bellavel
{
    public class ButtonsIconTextAdapter : BaseAdapter
    {
        public ButtonsIconTextAdapter(LayoutInflater inflater, int[][] buttons)
        {
            this.inflater = inflater;
            this.buttons = buttons;
        }

        private LayoutInflater inflater;
        private int[][] buttons;

        public override int Count => buttons.Length;
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// Uses the title string id as the row id; each inner array needs at least two elements, or
        /// GetView fails on the icon.
        /// </summary>
        public override long GetItemId(int position)
        {
            return buttons[position][0];
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView ?? inflater.Inflate(Resource.Layout.settings_icon_item_layout, parent, false);

            row.FindViewById<TextView>(Resource.Id.titleText).SetText(buttons[position][0], TextView.BufferType.Normal);
            row.FindViewById<ImageView>(Resource.Id.icon).SetImageResource(buttons[position][1]);

            return row;
        }
    }
}
