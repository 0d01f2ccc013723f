/*
 * Static helpers that style spinners and refresh indicators and fill or build title/icon rows. The
 * Set methods look up titleText and icon inside an existing view and skip whatever is missing. The
 * Create methods inflate one of three row layouts and hide the text or icon when its resource id
 * is 0. They also attach a click that reports the title resource id and add the row to the parent.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;

namespace bellavel
{
    public static class ButtonsCreator
    {
        /// <summary>
        /// Tints the indeterminate drawable with spinner1_color using SrcIn, which keeps the
        /// drawable's shape and replaces its color.
        /// </summary>
        public static void SetSpinnerColor(ProgressBar view, Resources resources)
        {
            view.IndeterminateDrawable.SetColorFilter(new Color((int)resources.GetColor(Resource.Color.spinner1_color)), PorterDuff.Mode.SrcIn);
        }

        /// <summary>
        /// Gives the swipe-refresh indicator a transparent background and cycles it through the
        /// three spinner colors.
        /// </summary>
        public static void SetRefreshColor(SwipeRefreshLayout view)
        {
            view.SetProgressBackgroundColorSchemeColor((int)Color.Transparent);
            view.SetColorSchemeResources(Resource.Color.spinner1_color, Resource.Color.spinner2_color, Resource.Color.spinner3_color);
        }

        public static void SetTitleIcon(View parent, int text, int icon)
        {
            SetIcon(parent, icon);
            SetTitle(parent, text);
        }
        public static void SetTitleIcon(View parent, string text, int icon)
        {
            SetIcon(parent, icon);
            SetTitle(parent, text);
        }
        public static void SetIcon(View parent, int icon)
        {
            var _icon = parent?.FindViewById<ImageView>(Resource.Id.icon);
            if (_icon != null)
            {
                _icon.SetImageResource(icon);
            }
        }

        /// <summary>
        /// A text id of 0 leaves the current text unchanged, unlike Create, which hides the text
        /// for 0.
        /// </summary>
        public static void SetTitle(View parent, int text)
        {
            var _text = parent?.FindViewById<TextView>(Resource.Id.titleText);
            if (_text != null && text != 0)
            {
                _text.SetText(text);
            }
        }
        public static void SetTitle(View parent, string text)
        {
            var _text = parent?.FindViewById<TextView>(Resource.Id.titleText);
            if (_text != null)
            {
                _text.Text = text;
            }
        }

        /// <summary>
        /// Passes icon 0, which hides the icon view if the layout has one.
        /// </summary>
        public static View CreateTitleArrow(LayoutInflater inflater, int title, ViewGroup parent, System.Action<int> click)
        {
            return Create(inflater, 0, title, Resource.Layout.settings_item_layout, parent, click);
        }

        public static View CreateIconTitleArrow(LayoutInflater inflater, int icon, int title, ViewGroup parent, System.Action<int> click)
        {
            return Create(inflater, icon, title, Resource.Layout.settings_icon_arrow_layout, parent, click);
        }

        public static View CreateTitle(LayoutInflater inflater, int title, ViewGroup parent, System.Action<int> click)
        {
            return Create(inflater, 0, title, Resource.Layout.title_layout, parent, click);
        }

        /// <summary>
        /// Inflates without attaching, then adds the row to the parent itself, so parent must not
        /// be null.
        /// </summary>
        private static View Create(LayoutInflater inflater, int icon, int title, int layout, ViewGroup parent, System.Action<int> click)
        {
            View view = inflater.Inflate(layout, parent, false);

            var _text = view.FindViewById<TextView>(Resource.Id.titleText);
            if (_text != null)
            {
                if (title == 0)
                {
                    _text.Visibility = ViewStates.Gone;
                }
                else
                {
                    _text.SetText(title, TextView.BufferType.Normal);
                }
            }

            var _icon = view.FindViewById<ImageView>(Resource.Id.icon);
            if (_icon != null)
            {
                if (icon == 0)
                {
                    _icon.Visibility = ViewStates.Gone;
                }
                else
                {
                    _icon.SetImageResource(icon);
                }
            }

            // The handler is attached even when click is null and then does nothing; click
            // receives the title resource id, so one callback can serve several rows.
            view.Click += delegate
            {
                if (click != null)
                {
                    click(title);
                }
            };

            parent.AddView(view);

            return view;
        }
    }
}
