/*
 * Adapts an array of string resource ids to list rows, one row per id, each showing that string in
 * the titleText view of the given layout, help_item_layout by default.
 */
using System;
using Android.Views;
using Android.Widget;

namespace bellavel
{
    public class ButtonsAdapter : BaseAdapter
    {
        public ButtonsAdapter(LayoutInflater inflater, int[] buttons, int item_layout=Resource.Layout.help_item_layout)
        {
            this.inflater = inflater;
            this.buttons = buttons;
            this.item_layout = item_layout;
        }

        private LayoutInflater inflater;
        private int[] buttons;
        private int item_layout;

        public override int Count => buttons.Length;
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// A row's id is its string resource id; GetItem always returns null, so callers must work
        /// from the id or the position.
        /// </summary>
        public override long GetItemId(int position)
        {
            return buttons[position];
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView ?? inflater.Inflate(item_layout, parent, false);
            row.FindViewById<TextView>(Resource.Id.titleText).SetText(buttons[position], TextView.BufferType.Normal);
            return row;
        }
    }
}
