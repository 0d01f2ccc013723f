/*
 * Shows the about screen: a header with only a back control, and a documentation entry that opens
 * the documentation page and is made visible when the main activity reports no connection.
 */
using System;
using Android.OS;
using Android.Views;

namespace bellavel
{
    public class AboutFragment : BaseFragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState); 
        }

        /// <summary>
        /// Hides the header's title text if present, routes the back control to MainActivity.OnBack
        /// and makes the header visible.
        /// </summary>
        public void SetTitle(View view)
        {
            var _header = view.FindViewById<View>(Resource.Id.fragment_title);
            var _text = _header.FindViewById<Android.Widget.TextView>(Resource.Id.titleText);
            if (_text != null)
            {
                _text.Visibility = ViewStates.Gone;
            }
            _header.FindViewById<View>(Resource.Id.back).Click += async delegate
            {
                 ((MainActivity)Activity)?.OnBack();
            };
            _header.Visibility = ViewStates.Visible;
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View _view = inflater.Inflate(Resource.Layout.about_fragment, container, false);
            SetTitle(_view);

            var _doc = _view.FindViewById<View>(Resource.Id.about_documentation);
            ButtonsCreator.SetTitle(_doc, Resource.String.about_documentation);

            _doc.Click += delegate
            {
                ((MainActivity)Activity)?.ShowDocumentationPage();
            };


            // Only sets the entry visible while disconnected; when connected it keeps whatever
            // visibility the layout gives it.
            if (Activity != null && !((MainActivity)Activity).IsConnected())
            {
                _doc.Visibility = ViewStates.Visible;
            }

            return _view;
        }

    }
}
