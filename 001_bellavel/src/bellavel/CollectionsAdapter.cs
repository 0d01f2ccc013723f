/*
 * Adapter that lists categories from a JArray, one row per element, showing each category's name
 * and a line with its patch count. SetCategories swaps the whole array and tells the list to
 * redraw, and each element is converted to Category when its row is drawn.
 */
using System;

using Android.OS;
using Android.App;
using Android.Views;
using Android.Content;
using Android.Widget;
using Android.Graphics;

using Newtonsoft.Json.Linq;

namespace bellavel
{
    public class CollectionsAdapter : BaseAdapter
    {
        LayoutInflater inflater = null;

        JArray categories = new JArray();

        public CollectionsAdapter(LayoutInflater inflater)
        {
            this.inflater = inflater;
        }

        public void SetCategories(JArray categories)
        {
            this.categories = categories;
            NotifyDataSetChanged();
        }

        public JToken GetCategory(int position)
        {
            return categories[position];
        }

        public override int Count
        {
            get
            {
                return categories.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // No Java object is exposed; callers read rows through GetCategory with the position.
            return null;
        }

        public override long GetItemId(int position)
        {
            // The id equals the position, which click handlers pass back to GetCategory.
            return position;
        }

        /// <summary>
        /// A non-null CountString wins. Otherwise the text follows the count: 0 gives NoPatches, 1
        /// gives OnePatch, and 5 gives the PatchCount format with 5 filled in.
        /// </summary>
        string GetCountText(Context context, Category category)
        {
            int count = category.Count;
            string text = category.CountString();
            if (text == null)
            {
                if (count == 0)
                {
                    text = context.GetString(Resource.String.NoPatches);
                }
                else if (count == 1)
                {
                    text = context.GetString(Resource.String.OnePatch);
                }
                else
                {
                    text = String.Format(context.GetString(Resource.String.PatchCount), count);
                }
            }
            return text;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused as it is, since every field it shows is overwritten below.
            View view = convertView ?? inflater.Inflate(Resource.Layout.item_categories, parent, false);

            TextView itemNameView = view.FindViewById<TextView>(Resource.Id.title);
            Category category = categories[position];
            itemNameView.Text = category.Name;
            TextView itemDescriptionView = view.FindViewById<TextView>(Resource.Id.description);
            String text = GetCountText(parent.Context, category);
            itemDescriptionView.SetText(text, TextView.BufferType.Normal);

            return view;
        }
    }
}
