/*
 * Adapter that shows console lines as UTF-8 text, one row per kept line that cannot be clicked. It
 * is fed by repeated SetList calls, each with the full source list as it grows.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.Views;
using Android.Widget;

using nornevel;

namespace bellavel
{
    /// <summary>
    /// Console lines kept incrementally: each update appends only source lines past lastRead,
    /// filtered by stream type.
    /// </summary>
    public class ConsolesAdapter : BaseAdapter
    {
        LayoutInflater inflater;

        List<StdStreamDataArgs> lines = new List<StdStreamDataArgs>();

        /// <summary>
        /// Counts the lines read from the source list, whether kept or filtered out, so it can
        /// exceed Count.
        /// </summary>
        int lastRead = 0;

        public ConsolesAdapter(LayoutInflater inflater)
        {
            this.inflater = inflater;
        }

        public void SetList(List<StdStreamDataArgs> lines, HashSet<int> filter)
        {
            if (lines.Count == 0 || lines.Count < lastRead)
            {
                lastRead = 0;
                this.lines.Clear();
            }

            List<StdStreamDataArgs> toAdd = lines.GetRange(lastRead, lines.Count - lastRead);
            // The filter applies only to newly read lines; lines already kept stay even if the
            // filter changes later.
            toAdd.RemoveAll((args) => 
            {
                return !filter.Contains((int)args.Type);
            });
            this.lines.AddRange(toAdd);
            lastRead = lines.Count;
            NotifyDataSetChanged();
        }

        public override int Count
        {
            get
            {
                return lines.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override bool IsEnabled(int position)
        {
            // Rows cannot be selected or clicked.
            return false;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? inflater.Inflate(Resource.Layout.console_row, parent, false);

            TextView lineView = view.FindViewById<TextView>(Resource.Id.title);
            // The bytes are decoded again each time a row is drawn; only the raw data is kept.
            string text = Encoding.UTF8.GetString(lines[position].Data, 0, lines[position].Data.Length);
            lineView.Text = text;

            return view;
        }
    }
}
