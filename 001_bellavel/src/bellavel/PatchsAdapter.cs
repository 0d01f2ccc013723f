/*
 * Two list adapters over a JArray of patch tokens. The base adapter maps each token into a
 * patch_item row with PatchMapper. The derived adapter also accepts string tokens and draws them
 * as letter header rows with the category_header layout, which is the mixed list PatchsFragment
 * builds.
 */
using System;

using Android.OS;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using Newtonsoft.Json.Linq;

namespace bellavel
{
    public class PatchsAdapter : BaseAdapter
    {
        protected MainActivity activity = null;
        protected LayoutInflater inflater = null;
        protected JArray patches = new JArray();

        public PatchsAdapter(LayoutInflater inflater, MainActivity activity)
        {
            this.inflater = inflater;
            this.activity = activity;
        }

        public void SetPatches(JArray patches)
        {
            this.patches = patches;
            NotifyDataSetChanged();
        }

        public JToken GetPatch(int position)
        {
            return patches[position];
        }

        public override int Count
        {
            get
            {
                return patches.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // No Java object is exposed; callers use GetPatch with the position, which is also the
            // item id.
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? inflater.Inflate(Resource.Layout.patch_item, parent, false);

            JToken patch = patches[position];

            PatchMapper.Map(activity, view, patch);

            return view;
        }
    }

    public class PatchsOrderedByFirstLetterAdapter : PatchsAdapter
    {
        /// <summary>
        /// In declaration order, Letter is 0 and Patch is 1, the numbers getItemType returns;
        /// getItemTypeCount returns 2, one per value.
        /// </summary>
        enum ItemType
        {
            Letter,
            Patch
        };

        public PatchsOrderedByFirstLetterAdapter(LayoutInflater inflater, MainActivity activity) : base(inflater, activity)
        {

        }

        public int getItemTypeCount()
        {
            return 2;
        }

        public int getItemType(int position)
        {
            JToken patch = patches[position];
            // A string token is a header letter, and any other token is a patch.
            return patch.Type == JTokenType.String ? (int)ItemType.Letter : (int)ItemType.Patch;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (getItemType(position) == (int)ItemType.Patch)
            {
                // A recycled view is reused for a patch row only if it contains a view with id
                // letter, and for a header row only if it does not. Otherwise the matching layout
                // is inflated, so by this test a header view is never filled as a patch, or the
                // reverse.
                View view = (convertView != null && convertView.FindViewById<View>(Resource.Id.letter) != null) ? convertView : inflater.Inflate(Resource.Layout.patch_item, parent, false);

                JToken patch = patches[position];

                PatchMapper.Map(activity, view, patch);

                return view;
            }
            else
            {
                View view = (convertView != null && convertView.FindViewById<View>(Resource.Id.letter) == null) ? convertView : inflater.Inflate(Resource.Layout.category_header, parent, false);
                // The string token is the letter shown as the header title.
                ButtonsCreator.SetTitle(view, patches[position].ToString());

                return view;
            }
        }
    }
}
