/*
 * Lists the patches of one category, sorted by name with a header row before each new first
 * letter, and narrows them by search text. The category id, name and an optional starting search
 * come from the arguments. The full list arrives through UpdateAdapterData, either from Data on
 * resume or from the PatchesChanged event, and is stored. FilterAdapterData then filters it by the
 * current search, adds the letters and hands the result to the adapter on the UI thread. The
 * search is changed by the text field, by the activity's SearchForPatches event, and by the back
 * key, which clears it before letting back leave the screen.
 */
using System;
using System.Linq;

using Android.OS;
using Android.App;
using Android.Views;
using Android.Content;
using Android.Widget;
using Android.Views.InputMethods;

using Android.Text;


using Newtonsoft.Json.Linq;

namespace bellavel
{
    public class PatchsFragment : ListFragment, ITextWatcher, View.IOnTouchListener, IBackHandler
    {
        public const string CategoryIdParam = "CategoryIdParam";
        public const string CategoryNameParam = "CategoryNameParam";
        public const string CategorySearchParam = "CategorySearchParam";

        /// <summary>
        /// The current search; null means no filter, and the list is refiltered only when this
        /// value changes.
        /// </summary>
        string search = null;
        EditText searchEditText = null;
        /// <summary>
        /// Minimum text length that counts as a search. Any non-empty text filters, and emptying
        /// the field turns the filter off.
        /// </summary>
        const int SearchFrom = 1;

        /// <summary>
        /// The full, unfiltered patches of the category; null until the first data arrives.
        /// </summary>
        JArray patches = null;

        PatchsOrderedByFirstLetterAdapter adapter = null;

        /// <summary>
        /// This view's handler on the activity's SearchForPatches, removed when the view is
        /// destroyed.
        /// </summary>
        Action<string> searchForPatches = null;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            MainActivity activity = (MainActivity)Activity;
            activity?.HideSpinner();
            View view = inflater.Inflate(Resource.Layout.patchs_fragment, container, false);
            InitRefreshViews(inflater, view);
            View close = view.FindViewById<View>(Resource.Id.close);
            if (close != null)
            {
                close.Click += (sender, e) =>
                {
                    MainActivity mactivity = (MainActivity)Activity;
                    mactivity?.OnBack();
                };
            }

            View collectionView = view.FindViewById<View>(Resource.Id.collectionView);
            // Expects Arguments to be set; the name and the category id are both read from them.
            collectionView.FindViewById<TextView>(Resource.Id.title).SetText(Arguments.GetString(CategoryNameParam), TextView.BufferType.Normal);

            View searchView = view.FindViewById<View>(Resource.Id.searchView);
            search = Arguments.GetString(CategorySearchParam, null);
            searchEditText = searchView.FindViewById<EditText>(Resource.Id.searchText);
            // The text is set before the watcher is added, so it starts no search; the search
            // field already holds the value for the first filtering.
            if (search != null)
            {
                searchEditText.Text = search;
            }
            searchEditText.AddTextChangedListener(this);

            ListView list = view.FindViewById<ListView>(Resource.Id.list);
            list.ItemClick += ItemClick;
            list.DividerHeight = (int)Resources.GetDimension(Resource.Dimension.ButtonMargin);
            list.SetFooterDividersEnabled(true);
            list.SetHeaderDividersEnabled(false);
            list.SetOnTouchListener(this);

            adapter = new PatchsOrderedByFirstLetterAdapter(inflater, activity);
            list.Adapter = adapter;

            searchForPatches = (string newSearch) =>
            {
                // A paused list's handler stays subscribed; only the shown list searches.
                if (searchEditText == null) return;
                // The watcher is detached while the text is set, so Search runs once, directly,
                // rather than a second time through OnTextChanged.
                searchEditText.RemoveTextChangedListener(this);
                searchEditText.Text = newSearch;
                Search(newSearch);
                searchEditText.AddTextChangedListener(this);
            };
            activity.SearchForPatches += searchForPatches;

            return view;
        }

        public override void OnDestroyView()
        {
            MainActivity mainActivity = (MainActivity)Activity;
            if (mainActivity != null)
            {
                mainActivity.SearchForPatches -= searchForPatches;
            }
            base.OnDestroyView();
        }

        int GetCategory()
        {
            // 0 when the argument is missing.
            return Arguments.GetInt(CategoryIdParam, 0);
        }

        void ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            int position = (int)e.Id;
            var patch = adapter.GetPatch(position);
            // Header rows are string tokens and do nothing when tapped.
            if (patch.Type != JTokenType.String)
            {
                MainActivity activity = (MainActivity)Activity;
                activity?.ShowPatch(patch);
            }
        }

        public void UpdateAdapterData(JArray array)
        {
            // Kept whole so later searches can refilter without new data.
            patches = array;
            FilterAdapterData(search);
        }

        public void FilterAdapterData(string search)
        {
            if (patches == null)
            {
                return;
            }

            // Filtering builds a new array and leaves the stored list untouched; Patch.Contains
            // decides which patches match.
            if (search != null)
            {
                JArray array = new JArray();
                foreach (JToken obj in patches)
                {
                    Patch patch = obj;
                    if (patch.Contains(search))
                    {
                        array.Add(obj);
                    }
                }
                // Posted to the UI thread because this can be reached from the PatchesChanged
                // event. Nothing happens if the fragment is detached.
                Activity?.RunOnUiThread(() =>
                {
                    adapter.SetPatches(SortAddLetters(array));
                });
            }
            else
            {
                Activity?.RunOnUiThread(() =>
                {
                    adapter.SetPatches(SortAddLetters(patches));
                });
            }
        }

        JArray SortAddLetters(JArray patches)
        {
            JArray list = new JArray();
            // Sorted with the default string comparer, so a null or empty name sorts first.
            JArray sorted = new JArray(from obj in patches
                                orderby (string)obj["name"] ascending
                                select obj);
            // Starts at the value used for a missing name, so nameless patches at the start get no
            // header.
            char lastLetter = '\0';
            foreach (JToken patch in sorted)
            {
                string name = (string)patch["name"];
                char letter = String.IsNullOrEmpty(name) ? '\0' : name[0];
                letter = char.ToUpper(letter);
                // A header is added whenever the uppercased first letter differs from the previous
                // row's. Example: Bass, beat and Chord give B, Bass, beat, C, Chord. A letter
                // whose names are not contiguous in the sort order gets a second header.
                if (lastLetter != letter)
                {
                    lastLetter = letter;
                    list.Add(letter.ToString());
                }
                
                list.Add(patch);
            }

            return list;
        }

        public void AfterTextChanged(IEditable s)
        {
        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            string search = null;
            // Example: typing one character searches for it, and deleting the last character
            // passes null and shows every patch.
            if (s.Length() >= SearchFrom)
            {
                search = s.ToString();
            }

            Search(search);
        }

        public void Search(string newSearch)
        {
            // Strings compare by value, so the same text twice does not refilter.
            if (newSearch != search)
            {
                search = newSearch;
                FilterAdapterData(search);
            }
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            EditText editText = View.FindViewById<EditText>(Resource.Id.searchText);
            if (editText != null)
            {
                if (editText.IsFocused)
                {
                    editText.ClearFocus();
                    InputMethodManager imm = (InputMethodManager)Activity?.GetSystemService(Context.InputMethodService);
                    imm?.HideSoftInputFromWindow(editText.WindowToken, HideSoftInputFlags.None);
                }
            }

            // Returns false so the list still handles the touch as a tap or scroll.
            return false;
        }

        public override void OnPause()
        {
            base.OnPause();

            MainActivity mainActivity = (MainActivity)Activity;

            if (mainActivity != null)
            {
                mainActivity.Data.PatchesChanged -= PatchesChanged;
            }

            searchEditText = null;
        }

        public override void OnResume()
        {
            base.OnResume();

            MainActivity mainActivity = (MainActivity)Activity;

            // Found again, since OnPause clears it while the view stays.
            searchEditText = View?.FindViewById<EditText>(Resource.Id.searchText);

            if (mainActivity != null)
            {
                mainActivity.Data.PatchesChanged += PatchesChanged;

                // Either a refresh is started or the patches Data already holds are shown at once.
                // Null cached data leaves the list as it is.
                if (mainActivity.Data.ShouldUpdatePatches(GetCategory()))
                {
                    Refresh();
                }
                else
                {
                    JArray patches = mainActivity.Data.PatchesForCategory(GetCategory());
                    if (patches != null)
                    {
                        UpdateAdapterData(patches);
                    }
                }
            }
        }

        protected void PatchesChanged(int category, JArray patches)
        {
            // Updates for other categories are ignored.
            if (category == GetCategory())
            {
                UpdateAdapterData(patches);
            }
        }

        protected override void OnRefresh(Action onFinish)
        {
            MainActivity activity = (MainActivity)Activity;
            activity.UpdatePatches(GetCategory(), onFinish);
        }

        /// <summary>
        /// Back first closes the keyboard. With a search active it clears the search and returns
        /// true, so back goes no further; with no search it returns false, so normal back handling
        /// proceeds.
        /// </summary>
        public bool handleBackPress()
        {
            if (searchEditText != null)
            {
                InputMethodManager imm = (InputMethodManager)Activity?.GetSystemService(Context.InputMethodService);
                imm?.HideSoftInputFromWindow(searchEditText.WindowToken, HideSoftInputFlags.None);
            }

            if (search != null)
            {
                if (searchEditText != null)
                {
                    searchEditText.ClearFocus();
                    // With the watcher attached, emptying the text already calls Search(null). The
                    // explicit call below also covers the paused case, where the field is gone.
                    searchEditText.Text = "";
                }
                Search(null);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
