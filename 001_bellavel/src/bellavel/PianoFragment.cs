/*
 * Shows a 24-note piano keyboard for the current octave and turns multi-touch on its keys into
 * MIDI note on and off messages. OnCreateView takes the shared PianoModel from MainActivity.
 * OnResume subscribes to the model's octave and button events and builds the page, and OnPause
 * unsubscribes, so the model must be set before OnResume runs. ShowPage clears the keyboard group
 * and rebuilds the header and the key views, tagging each key with a PianoButton that records its
 * note and press state. GroupListener reads every touch on the group, finds the keys under the
 * pointers, and plays a note only when a key's press state changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
 
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Support.V7.App;

namespace bellavel
{
    public class PianoFragment : BaseFragment
    {
        /// <summary>
        /// Holds the last key view built for each MIDI note number and is filled by GetButtonView.
        /// Entries are overwritten on each rebuild and never removed, so ButtonStateChanged reaches
        /// the most recent view built for a note.
        /// </summary>
        private Dictionary<int,View> m_visibleButtons = new Dictionary<int, View>();
        /// <summary>
        /// Holds the number of key rows that fit along the longer screen side. It starts at 1 and
        /// is computed in OnCreateView.
        /// </summary>
        private int itemsCount = 1;
        private PianoModel pianoModel;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Puts the given text in the title bar's name field, wires the bar's second right button
        /// to MainActivity.OnBack, and makes the bar visible.
        /// </summary>
        public void SetTitle(View view, string posText, Patch patch)
        {
            View titleView = view.FindViewById<View>(Resource.Id.title);
            titleView.FindViewById<TextView>(Resource.Id.name).Text = posText;

            titleView.FindViewById(Resource.Id.title_right_second_button).Click += (a, b) =>
            {
                ((MainActivity)Activity)?.OnBack();
            };

            titleView.Visibility = ViewStates.Visible;


        }

        /// <summary>
        /// Builds the header row above the keys. It holds the current octave label, an edit button
        /// shown only when MainActivity.HasControls() is true, and left and right buttons that step
        /// the model's octave down and up. ShowPage passes null for convertView, so a new header is
        /// inflated on each rebuild and its click handlers go onto fresh views.
        /// </summary>
        private View GetPagerView(LayoutInflater inflater, View convertView, Android.Views.ViewGroup viewParent, ViewGroup parent)
        {
           var view = convertView != null ? convertView : inflater.Inflate(Resource.Layout.KeyboardView, viewParent, false);
           
            view.FindViewById<TextView>(Resource.Id.title_text).Text = string.Format("{0}", pianoModel.Octave());

            Button editButton = view.FindViewById<Button>(Resource.Id.leftButton);
            editButton.SetText(Resource.String.main_edit);
            MainActivity activity = (MainActivity)Activity;

            if (activity.HasControls() )
            {
                editButton.Visibility = ViewStates.Visible;
            }
            else
            {
                editButton.Visibility = ViewStates.Gone;
            }

            editButton.Click += (a, b) =>
            {
                activity?.ShowControls();
            };

            ((TextView)view.FindViewById(Resource.Id.leftButtonlabel)).Text = string.Format("{0}", "Octave");
            // The model handles the octave step. The page is redrawn only if the model raises
            // OctaveChanged, which this fragment subscribes to in OnResume.
            view.FindViewById<Button>(Resource.Id.left_button).Click += (a, b) =>
            {
                 pianoModel.OctaveDown();
            };

            view.FindViewById<Button>(Resource.Id.right_button).Click += (a, b) =>
            {
                pianoModel.OctaveUp();
            };


            return view;
        }

        /// <summary>
        /// Removes the subscriptions made in OnResume, so a paused fragment neither rebuilds its
        /// views nor changes key states.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            pianoModel.OctaveChanged -= OctaveChanged;
            pianoModel.ButtonStateChanged -= ButtonStateChanged;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribing here and unsubscribing in OnPause keeps one handler per event while the
            // fragment is resumed.
            pianoModel.OctaveChanged += OctaveChanged;
            pianoModel.ButtonStateChanged += ButtonStateChanged;

            MainActivity activity = (MainActivity)Activity;
            if (activity != null)
            {
                if (activity.IsConnected())
                {
                    activity.HideTabs();
                }
            }

            // Builds the keyboard for the model's current octave at once instead of waiting for
            // the next OctaveChanged event.
            OctaveChanged(pianoModel.OctaveIndex());
        }

        /// <summary>
        /// Builds the page from pianoModel.OctaveIndex() rather than from the octave argument.
        /// While View is null nothing is built.
        /// </summary>
        private void OctaveChanged(int octave)
        {
            if(View != null)
                ShowPage(pianoModel.OctaveIndex(), LayoutInflater.From(Activity), View.FindViewById<ViewGroup>(Resource.Id.keyboard));
        }

        /// <summary>
        /// Shows a note on or off from the model on that note's key view. The change is posted to
        /// the UI thread because Android views may only be changed there.
        /// </summary>
        private void ButtonStateChanged(int note, int value)
        {
            View btn;

            if (m_visibleButtons.TryGetValue(note, out btn))
            {
                Activity?.RunOnUiThread(() =>
                {
                    if (btn.Tag != null)
                    {
                        PianoButton pb = (PianoButton)btn.Tag;

                        // A note on always presses the key. A note off releases it only when
                        // GroupListener has not marked it pressed by a finger, so a held key stays
                        // down.
                        if (value != 0)
                        {
                            btn.Pressed = true;
                        }
                        else
                        {
                            if (pb.pressed == false)
                            {
                                btn.Pressed = false;
                            }
                        }
                    }

                });
            }

        }

       

        /// <summary>
        /// Rebuilds the keyboard group on the UI thread. It removes all children, adds the header,
        /// then walks the 24 notes from the top one downward. Each white key starts a row, and the
        /// note just below it goes on that row as a small key.
        /// </summary>
        private void ShowPage(int index, LayoutInflater inflater, ViewGroup parent)
        {
            Activity?.RunOnUiThread(() =>
            {
                parent.RemoveAllViews();
                parent.AddView(GetPagerView(inflater, null, parent, parent));

                // Top key is the note just below OctaveIndex()*12, and 24 notes are walked downward;
                // for example OctaveIndex() 5 gives notes 59 down to 36.
                int top = pianoModel.OctaveIndex() * 12 - 1;
                int bottom = top - 23;

                int y = 0;

                for (int i = top; i >= bottom; --i)
                {
                    // Notes outside 0 to 126 are skipped, so octaves near either end show fewer
                    // keys.
                    if (i >= 0 && i < 127)
                    {
                        if (PianoModel.WhiteNote(i))
                        {
                            View view = GetBigButtonView(PianoModel.NoteToName(i),i, inflater, null, null);

                            if (view != null)
                            {
                                view.SetPadding(0, 0, 0, 0);
                                view.SetY(y);

                                // A big key with an empty name is still built and registered in
                                // m_visibleButtons, but it is not added to the group.
                                if (PianoModel.NoteToName(i).Length > 0)
                                {
                                    parent.AddView(view);

                                    MarkForMapping(view.FindViewById(Resource.Id.name));
                                }
                            }


                            // The note just below the white key gets a small key at the same y as
                            // the white key. GetSmallButtonView hides it when its name is empty.
                            view = GetSmallButtonView(PianoModel.NoteToName(i - 1), i - 1, inflater, null, null);

                            if (view != null)
                            {
                                view.SetPadding(0, 0, 0, 0);
                                view.SetY(y);
                                parent.AddView(view);

                                MarkForMapping(view.FindViewById(Android.Resource.Id.Hint));

                            }

                            // Only white keys move the row position, by one big key height plus
                            // the margin. For example, buttonBigHeight 100 and buttonMargin 8 give
                            // rows at y 0, 108 and 216.
                            y += Resources.GetDimensionPixelSize(Resource.Dimension.buttonBigHeight) + Resources.GetDimensionPixelSize(Resource.Dimension.buttonMargin);

                        }
                        else
                        {
                            // A black note reached directly by the loop is placed at the current
                            // y, which is already the row after the last white key.
                            View view = GetSmallButtonView(PianoModel.NoteToName(i), i, inflater, null, null);

                            if (view != null)
                            {
                                view.SetPadding(0, 0, 0, 0);
                                parent.AddView(view);
                                view.SetY(y);

                                MarkForMapping(view.FindViewById(Android.Resource.Id.Hint));
                            }
                        }
                    }
                }

                // Replaces the listener set in OnCreateView with one that widens big-key hit areas
                // by half of buttonMargin instead of half of raster16bt.
                parent.SetOnTouchListener(new GroupListener(parent, pianoModel.states, (MainActivity)Activity, Resources.GetDimensionPixelSize(Resource.Dimension.buttonMargin)));

                // The lookup uses the octave index as a note key, so it marks the view built for
                // note number index, if there is one.
                if (m_visibleButtons.ContainsKey(index))
                {
                    MarkForMapping(m_visibleButtons[index]);
                }
            });
        }

        /// <summary>
        /// Marking only sets the view's Selected state, and UnmarkFromMapping clears it again.
        /// </summary>
        private void MarkForMapping(View knob)
        {
            knob.Selected = true;
        }

        private void UnmarkFromMapping(View knob)
        {
            knob.Selected = false;
        }

        /// <summary>
        /// Big keys are tagged with top false. GroupListener tests them only for pointers not
        /// already on a small key, and with widened horizontal bounds.
        /// </summary>
        private View GetBigButtonView(string name, int note, LayoutInflater inflater, View convertView, ViewGroup parent)
        {
            View view = convertView == null ? inflater.Inflate(Resource.Layout.PianoBigKeyView, parent, false) : convertView;
     

            view.Tag = new PianoButton(note, false, pianoModel.isNoteOn(note));

            return GetButtonView(view, name, note, inflater, convertView, parent);
        }

        /// <summary>
        /// Small keys are tagged with top true, so GroupListener hit-tests them first with exact
        /// bounds. An empty name makes the key Invisible, which also keeps GroupListener from
        /// pressing it.
        /// </summary>
        private View GetSmallButtonView(string name, int note, LayoutInflater inflater, View convertView, ViewGroup parent)
        {
            View view = convertView == null ? inflater.Inflate(Resource.Layout.PianoSmallKeyView, parent, false) : convertView;

            if (name.Length == 0)
            {
                view.Visibility = ViewStates.Invisible;
            }

            view.Tag = new PianoButton(note, true, pianoModel.isNoteOn(note));

            return GetButtonView(view, name, note, inflater, convertView, parent);
        }

        /// <summary>
        /// Does the setup shared by both key kinds. It registers the view under its note, shows the
        /// model's current note state, and writes the name into the name and hz labels when they
        /// exist. It also turns off the view's own click handling, so GroupListener alone decides
        /// presses.
        /// </summary>
        private View GetButtonView(View view, string name, int note, LayoutInflater inflater, View convertView, ViewGroup parent)
        {
            View layout = view.FindViewById<View>(Resource.Id.layout);

            m_visibleButtons[note] = view;

            view.Pressed = pianoModel.isNoteOn(note);
            TextView ntextView = view.FindViewById<TextView>(Resource.Id.name);
            if (ntextView != null)
                ntextView.Text = name;
            TextView htextView = view.FindViewById<TextView>(Resource.Id.hz);
            if (htextView != null)
                htextView.Text = name ?? "";

            view.Clickable = false;

            // With this off, the key does not copy the keyboard group's pressed state and keeps
            // the state GroupListener sets.
            view.DuplicateParentStateEnabled = false;

            return view;
        }

        /// <summary>
        /// Stores the activity's PianoModel, which every other method uses, so it must run before
        /// OnResume.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            MainActivity activity = (MainActivity)Activity;
            pianoModel = activity.pianoModel;

            View view = inflater.Inflate(Resource.Layout.PianoPager, container, false);
            ViewGroup keyboard = view.FindViewById<ViewGroup>(Resource.Id.keyboard);

          
            DisplayMetrics dm = Resources.DisplayMetrics;
            // Only the larger of width and height is used, so orientation does not matter.
            int width = dm.WidthPixels;
            int height = dm.HeightPixels;
            int count = height > width ? height : width;

            int raster = Resources.GetDimensionPixelSize(Resource.Dimension.raster16bt);
            int bigKeyHeight = Resources.GetDimensionPixelSize(Resource.Dimension.buttonBigHeight);
            int margins = Resources.GetDimensionPixelSize(Resource.Dimension.global_margin) * 2;
                
            int spacing = bigKeyHeight + raster;

            // This listener uses raster16bt as its spacing until ShowPage installs its own.
            keyboard.SetOnTouchListener(new GroupListener(keyboard, pianoModel.states, activity, raster));

            count -= raster;
            count -= spacing;
            count -= margins;

            // For example, a 1920 px longer side with raster 16, big key 100 and margins 2 × 8
            // gives spacing 116 and count 1920 − 16 − 116 − 16 = 1772. Integer division then gives
            // itemsCount 1772 / 116 = 15.
            itemsCount = count / spacing;


            if (activity != null)
            {
                Patch patch = activity.Data.ActivePatch;
                // The title bar is filled only for a valid active patch. Otherwise it keeps the
                // visibility it has in the layout.
                if (patch.Valid == true)
                {
                    SetTitle(view, patch.Name, patch);
                }
            }



            return view;
        }

        /// <summary>
        /// Converts pixels to density-independent pixels, truncating. For example, 300 px at
        /// density 2.0 gives 150.
        /// </summary>
        private int ConvertPixelsToDp(float pixelValue)
        {
            return (int)((pixelValue) / Resources.DisplayMetrics.Density);
        }
    }
    /// <summary>
    /// Turns raw multi-touch on the keyboard group into key presses by hit-testing every pointer
    /// against the group's child views on each event.
    /// </summary>
    class GroupListener : Java.Lang.Object, View.IOnTouchListener
    {
        ViewGroup buttons;
        MainActivity activity;
        NoteState state;
        /// <summary>
        /// Sets the extra width added to a big key's hit area, half of it on each side.
        /// </summary>
        int spacing;

        public GroupListener(ViewGroup buttons, NoteState state, MainActivity activity, int spacing)
        {
            this.buttons = buttons;
            this.activity = activity;
            this.state = state;
            this.spacing = spacing;

        }

        /// <summary>
        /// Recomputes the pressed set from scratch on every event in four passes. It clears all
        /// flags, assigns pointers to small keys, assigns the remaining pointers to big keys, and
        /// then sends MIDI for keys whose state changed. It returns true so the group keeps
        /// receiving the whole gesture.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            MotionEventActions act = e.ActionMasked;

            // In pass 1, visible tagged keys start unpressed, and children that are not visible
            // get the raw event dispatched to them instead.
            for (int i = 0; i < buttons.ChildCount; ++i)
            {
                View key = buttons.GetChildAt(i);

                if (key != null && (key.Visibility == ViewStates.Visible))
                {

                    if (key.Tag != null)
                    {
                        ((PianoButton)key.Tag).pressed = false;
                    }


                }
                else
                {
                    key.DispatchTouchEvent(e);
                }
            }


            // Holds the indices of pointers already claimed by a small key, so pass 3 does not
            // also press a big key under them.
            HashSet<int> used = new HashSet<int>();

            for (int i = 0; i < e.PointerCount; ++i)
            {
                float x = e.GetX(i);
                float y = e.GetY(i);

                for (int j = 0; j < buttons.ChildCount; ++j)
                {
                    View key = buttons.GetChildAt(j);

                    if (key != null && (key.Visibility == ViewStates.Visible) && key.Tag != null)
                    {
                        PianoButton pb = (PianoButton)key.Tag;

                        if (pb.top)
                        {
                            if (Inside(key, x, y, 0))
                            {
                                // No key is pressed on Cancel or Up, nor by the pointer lifting on
                                // PointerUp. For example, with two fingers down and ActionIndex 1
                                // lifting, only pointer 0 still presses.
                                if (e.Action != MotionEventActions.Cancel && e.Action != MotionEventActions.Up)
                                {
                                    if (i != e.ActionIndex || act != MotionEventActions.PointerUp)
                                    {
                                        pb.pressed = true;
                                    }
                                }
                                 // The pointer is claimed even while it is lifting, so it cannot
                                 // fall through to a big key beneath the small one.
                                 used.Add(i);
                                break;
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < e.PointerCount; ++i)
            {
                if (!used.Contains(i))
                {
                    float x = e.GetX(i);
                    float y = e.GetY(i);

                    for (int j = 0; j < buttons.ChildCount; ++j)
                    {
                        View key = buttons.GetChildAt(j);

                        if (key != null && (key.Visibility == ViewStates.Visible) && key.Tag != null)
                        {
                            PianoButton pb = (PianoButton)key.Tag;

                            if (!pb.top)
                            {
                                // Big keys accept x up to spacing / 2 beyond their left and right
                                // edges, but only their exact y range.
                                if (Inside(key, x, y, spacing / 2))
                                {
                                    if (e.Action != MotionEventActions.Cancel && e.Action != MotionEventActions.Up)
                                    {
                                        if (i != e.ActionIndex || act != MotionEventActions.PointerUp)
                                        {
                                            pb.pressed = true;
                                        }
                                    }
                                    used.Add(i);
                                    break;
                                }
                            }

                        }
                    }
                }


              
            }

            for (int j = 0; j < buttons.ChildCount; ++j)
            {
                View key = buttons.GetChildAt(j);

                if (key != null && (key.Tag != null) && (key.Visibility == ViewStates.Visible))
                {
                    PianoButton pb = (PianoButton)key.Tag;

                    // Reads the note state from the shared NoteState, which can hold a note on
                    // that no touch produced.
                    bool isInTheBoard = state.isNoteOn(pb.note);

                    // MIDI is sent only on a change: velocity 100 when the key became pressed, 0
                    // when it was released. Unchanged keys send nothing.
                    if (pb.last != pb.pressed)
                    {
                        key.Pressed = pb.pressed;
                        activity.BellaVel()?.playMidiNoteAsync(pb.note, pb.pressed ? 100 : 0);
                    }



                    // last records what was sent, so the next event compares against it.
                    pb.last = pb.pressed;

                    // A note on in NoteState keeps the key drawn pressed after the finger lifts,
                    // without changing pressed or last.
                    if (isInTheBoard)
                    {
                        key.Pressed = true;
                    }

                    key.Invalidate();
                }
            }

            return true;
        }

        /// <summary>
        /// Tests the bounds strictly, with x widened by increaseX on both sides. For example, Left
        /// 100, Right 200 and increaseX 8 accept 92 &lt; x &lt; 208, and a point exactly on an edge
        /// counts as outside.
        /// </summary>
        bool Inside(View child, float x, float y, float increaseX)
        {
            return (child.Left - increaseX) < x && (child.Right + increaseX) > x && child.Top < y && child.Bottom > y;
        }
    }

    /// <summary>
    /// Keeps per-key touch state in a view's Tag. pressed is the state for the current touch event,
    /// last is the state last sent as MIDI, top marks small keys, and note is the MIDI note number.
    /// The constructor sets last equal to pressed, so creating a key sends no note.
    /// </summary>
    public class PianoButton : Java.Lang.Object
    {
        public bool last;
        public bool pressed;
        public bool top;
        public int note;

        public PianoButton(int note, bool top, bool pressed)
        {
            this.pressed = pressed;
            this.last = pressed;
            this.top = top;
            this.note = note;
        }

    }

}
