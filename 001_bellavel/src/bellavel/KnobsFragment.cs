/*
 * Shows the current page of the shared racks model as a stack of controls and keeps them in step
 * with the connected device. OnCreateView takes the model from MainActivity. OnResume subscribes
 * to the model's update, page and mapping events and requests an update, and OnPause unsubscribes
 * again. ShowPage rebuilds the parameter group on the UI thread as a pager header, then a slider,
 * stepped control or momentary button per parameter. Each view subscribes to its Parameter's
 * events and stores the matching unsubscribe in m_removeParamHandlers, which is drained before
 * each rebuild and in OnDestroyView.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using pb;
using nornevel;

namespace bellavel
{
    public class KnobsFragment : BaseFragment
    {
        enum Type
        {
            Slider,
            Cheack,
            Pager
        }

        /// <summary>
        /// Shown only while an update runs with no pages to display; bound to the layout's spinner
        /// view in OnCreateView.
        /// </summary>
        SpinnerHelper spinner = new SpinnerHelper();

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState); 
        }

        EventHandler start_stop = null;

        /// <summary>
        /// Taken from MainActivity in OnCreateView; every event handler and page operation here
        /// goes through it, so it must be set before OnResume attaches handlers.
        /// </summary>
        RacksModel racksModel = null;

        /// <summary>
        /// Besides setting the header text and back control, this wires the right title to toggle
        /// mapping mode. When mapping is on, the right title and back control are recolored with
        /// info_color, and with dark_text_color when it is off. The current page is then redrawn so
        /// the views switch to their mapping layouts.
        /// </summary>
        public void SetTitle(View view, string text, Patch patch, LayoutInflater inflater, ViewGroup parent)
        {
            var _header = view.FindViewById<View>(Resource.Id.fragment_title);
            _header.FindViewById<TextView>(Resource.Id.titleText).Text = text;
            _header.FindViewById<View>(Resource.Id.back).Click += async delegate
            {
                ((MainActivity)Activity)?.OnBack();
            };

            _header.Visibility = ViewStates.Visible;

            var back_text = _header.FindViewById<TextView>(Resource.Id.back_text);
            var back_arrow = _header.FindViewById<ImageView>(Resource.Id.back_arrow);
            var right_title = _header.FindViewById<CustomFontTextView>(Resource.Id.right_title);
            if (right_title != null)
            {
                right_title.Visibility = ViewStates.Visible;
                right_title.Click += (a, b) =>
                {
                    mappingMode = !mappingMode;
                    if (mappingMode)
                    {
                        var color = new Color(Resources.GetColor(Resource.Color.info_color));
                        right_title.SetTextColor(color);
                        back_text.SetTextColor(color);
                        back_arrow.SetColorFilter(color);
                    }
                    else
                    {
                        var color = new Color(Resources.GetColor(Resource.Color.dark_text_color));
                        right_title.SetTextColor(color);
                        back_text.SetTextColor(color);
                        back_arrow.SetColorFilter(color);
                    }
                    ShowPage(racksModel.CurrentPageIndex(), inflater, parent);
                };
            }
        }

        /// <summary>
        /// Builds the header row with the page title and an 'index+1/count' label (index 1 of 3
        /// shows '2/3'). The label stays Invisible for a single page, so the row keeps its size.
        /// The piano button is shown only when MainActivity.HasPiano is true. The previous and next
        /// buttons, shown only for more than one page, just move the model's page.
        /// </summary>
        private View GetPagerView(Page page, int count, int index, LayoutInflater inflater, View convertView, ViewGroup parent)
        {
            View row = convertView ?? inflater.Inflate(Resource.Layout.knobs_pager, parent, false);

            var _name = row.FindViewById<TextView>(Resource.Id.pager_name);
            if (_name != null)
            {
                _name.Text = string.Format("{0}", page.title);
            }
            var _pager_pages = row.FindViewById<TextView>(Resource.Id.pages);
            if (count == 1)
            {
                _pager_pages.Visibility = ViewStates.Invisible;
            }
            else
            {
                _pager_pages.Visibility = ViewStates.Visible;
                _pager_pages.Text = string.Format("{0}/{1}", index + 1, count);
            }
            var _main = (MainActivity)Activity;
            row.FindViewById<Button>(Resource.Id.knob_piano).Visibility = _main.HasPiano() ? ViewStates.Visible : ViewStates.Gone;

            row.FindViewById<View>(Resource.Id.knob_piano).Click += (sender, e) =>
            {
                ((MainActivity)Activity)?.ShowPiano();
            };

            row.FindViewById<View>(Resource.Id.knob_next_page).Visibility = count > 1 ? ViewStates.Visible : ViewStates.Gone;
            row.FindViewById<View>(Resource.Id.knob_next_page).Click += (sender, e) =>
            {
                racksModel.NextPage();
            };

            row.FindViewById<View>(Resource.Id.knob_prev_page).Visibility = count > 1 ? ViewStates.Visible : ViewStates.Gone;
            row.FindViewById<View>(Resource.Id.knob_prev_page).Click += (sender, e) =>
            {
                racksModel.PreviousPage();
            };

            return row;
        }

        /// <summary>
        /// Unsubscribes from the model so a paused fragment no longer redraws; the test flag keeps
        /// the handlers attached.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            if (!test)
            {
                RemoveHandlers(((MainActivity)Activity)?.BellaVel());
            }
        }

        bool test = false;

        /// <summary>
        /// The client only serves as a null check; it removes the same method groups that
        /// AddHandlers added, so each pause undoes one resume.
        /// </summary>
        public void RemoveHandlers(nornevel.AwaitableClient client)
        {
            if (client != null)
            {
                racksModel.UpdateStarted -= UpdateStarted;
                racksModel.UpdateFinished -= UpdateFinished;
                racksModel.PageChanged -= PageChanged;
                racksModel.ParameterMappingChanged -= ParameterMappingChanged;
            }
        }

        /// <summary>
        /// Each call adds another subscription, so it has to be balanced by RemoveHandlers;
        /// OnResume and OnPause pair them.
        /// </summary>
        public void AddHandlers(nornevel.AwaitableClient client)
        {
            if (client != null)
            {
                racksModel.UpdateStarted += UpdateStarted;
                racksModel.UpdateFinished += UpdateFinished;
                racksModel.PageChanged += PageChanged;
                racksModel.ParameterMappingChanged += ParameterMappingChanged;
            }
        }

        /// <summary>
        /// The spinner only covers an empty screen; refreshes over a page already shown run without
        /// it.
        /// </summary>
        private void UpdateStarted()
        {
            if (racksModel.CountPages() == 0)
            {
                this.Activity?.RunOnUiThread(() => { spinner.ShowSpinner(); });
            }
        }

        private void UpdateFinished()
        {
            this.Activity?.RunOnUiThread(() =>
            {
                spinner.HideSpinner();
            });
        }

        /// <summary>
        /// Redraws only when the fragment's view exists; ShowPage draws the model's current page,
        /// so the index is passed on but does not pick the page.
        /// </summary>
        private void PageChanged(int page)
        {
            var view = View?.FindViewById<ViewGroup>(Resource.Id.parametersGroup);
            if (view != null)
            {
                ShowPage(page, LayoutInflater.From(Activity), view);
            }
        }

        /// <summary>
        /// Moves the mapping highlight from the old target to the new one; ids without a view on
        /// the current page are ignored.
        /// </summary>
        private void ParameterMappingChanged(int from, int to)
        {
            View knob;
            if (m_paramViews.TryGetValue(from, out knob))
            {
                this.Activity?.RunOnUiThread(() =>
                {
                    UnmarkFromMapping(knob);
                });
            }
            View knob2;
            if (m_paramViews.TryGetValue(to, out knob2))
            {
                this.Activity?.RunOnUiThread(() =>
                {
                    MarkForMapping(knob2);
                });
            }
        }

        /// <summary>
        /// Maps a parameter id to its view on the current page; ShowPage clears it and
        /// SetGeneralViews fills it, so it only knows what is on screen.
        /// </summary>
        Dictionary<int, View> m_paramViews = new Dictionary<int, View>();

        /// <summary>
        /// Removes the handlers that the views on screen added to their parameters; run on the UI
        /// thread before a page is rebuilt and when the view is destroyed.
        /// </summary>
        List<Action> m_removeParamHandlers = new List<Action>();

        /// <summary>
        /// Only while connected does it hide the tabs, subscribe to the model and ask it to update.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            var _main = (MainActivity)Activity;
            if (_main != null && _main.IsConnected())
            {
                _main.HideTabs();
                AddHandlers(_main?.BellaVel());
                racksModel.Update();
            }
        }

        /// <summary>
        /// m_paramViews is cleared at once on the calling thread. The rebuild is posted to the UI
        /// thread and runs under a lock on the model. It re-reads the current page there, since the
        /// page may have changed since the check.
        /// </summary>
        private void ShowPage(int index, LayoutInflater inflater, ViewGroup parent)
        {
            m_paramViews.Clear();
            if (racksModel.CurrentPage() != null)
            {
                this.Activity?.RunOnUiThread(() =>
                {
                    lock (racksModel)
                    {
                        var page = racksModel.CurrentPage();
                        // Old parameter subscriptions are removed before their views are, so later
                        // value changes do not reach detached views.
                        m_removeParamHandlers.ForEach(remove => remove());
                        m_removeParamHandlers.Clear();
                        parent.RemoveAllViews();
                        if (page != null)
                        {
                            parent.AddView(GetPagerView(page, racksModel.CountPages(), racksModel.CurrentPageIndex(), inflater, null, parent));
                            // BOOLEAN and INTEGER sliders share the stepped int control, FLOAT
                            // gets the continuous slider and BUTTON the momentary button; any
                            // other combination adds no view.
                            foreach (var param in page.Parameters)
                            {
                                if (param.controlType == Parameter.ControlType.SLIDER)
                                {
                                    switch (param.type)
                                    {
                                        case Parameter.Type.BOOLEAN:
                                            parent.AddView(GetViewForInt(param, inflater, null, parent));
                                            break;
                                        case Parameter.Type.INTEGER:
                                            parent.AddView(GetViewForInt(param, inflater, null, parent));
                                            break;
                                        case Parameter.Type.FLOAT:
                                            parent.AddView(GetViewForFloat(param, inflater, null, parent));
                                            break;
                                    }
                                }
                                else if (param.controlType == Parameter.ControlType.BUTTON)
                                {
                                    parent.AddView(GetViewForButton(param, inflater, null, parent));
                                }
                            }
                        }
                    }
                });
            }
            else
            {
                // With no current page the group is simply emptied, pager header included.
                this.Activity?.RunOnUiThread(() => { parent.RemoveAllViews(); });
            }
        }

        /// <summary>
        /// Internal, so code in the same assembly can read or set it directly without the redraw
        /// the property setter performs.
        /// </summary>
        internal bool _mappingMode = false;
        /// <summary>
        /// Setting a different value redraws the page, so every view is rebuilt with the normal or
        /// extended layout; setting the same value does nothing.
        /// </summary>
        bool mappingMode
        {
            get
            {
                return _mappingMode;
            }
            set
            {
                if (_mappingMode != value)
                {
                    _mappingMode = value;
                    PageChanged(racksModel.CurrentPageIndex());
                }
            }
        }

        /// <summary>
        /// Reads the model and the active patch name for the header; parameters are not drawn here
        /// but when the model raises PageChanged or the title toggles mapping mode.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var _main = (MainActivity)Activity;
            racksModel = _main.racksModel;
            View _view = inflater.Inflate(Resource.Layout.knobs_fragment, container, false);
            spinner.SetSpinner(_view.FindViewById<View>(Resource.Id.spinner), _main);
            if (_main != null)
            {
                var patch = (Patch)_main.Data.ActivePatch;
                var parent = _view.FindViewById<ViewGroup>(Resource.Id.parametersGroup);
                SetTitle(_view, patch.Name, patch, inflater, parent);
            }
            return _view;
        }

        /// <summary>
        /// Detaches every parameter handler left by the last drawn page before the views go away.
        /// </summary>
        public override void OnDestroyView()
        {
            m_removeParamHandlers.ForEach(remove => remove());
            m_removeParamHandlers.Clear();
            base.OnDestroyView();
        }
      
        /// <summary>
        /// Sets the selected state so the view's state drawables can highlight it, and forces a
        /// redraw.
        /// </summary>
        private void MarkForMapping(View knob)
        {
            knob.Selected = true;
            knob.Invalidate();
        }

        private void UnmarkFromMapping(View knob)
        {
            knob.Selected = false;
            knob.Invalidate();
        }

        /// <summary>
        /// Builds a continuous slider whose value text shows up to two decimals (1.2345 becomes
        /// '1.23') and whose range comes from min and max. A bar change that differs from the
        /// normalized stored value updates the parameter. When send is true and the device is
        /// connected, the new value is also sent.
        /// </summary>
        private View GetViewForFloat(Parameter parameter, LayoutInflater inflater, View convertView, ViewGroup parent)
        {
            View view = null;
            if (mappingMode)
            {
                view = inflater.Inflate(Resource.Layout.knobs_vertical_slider_extend, parent, false);
            }
            else
            {
                view = inflater.Inflate(Resource.Layout.knobs_vertical_slider, parent, false);
            }
          
            SetGeneralViews(parameter, view);

            var valueText = view.FindViewById<TextView>(Resource.Id.valueText);
            if (valueText != null)
            {
                valueText.Text = parameter.value.ToString("0.##");
            }

            var progress = view.FindViewById<VerticalSeekBar>(Resource.Id.seekBar);
            if (progress != null)
            {
                progress.MinF = parameter.min;
                progress.MaxF = parameter.max;
                progress.ProgressF = parameter.value;
                progress.ProgressChangedF += delegate (float value, bool send)
                {
                    // Comparing against the normalized value keeps an unchanged value from being
                    // stored and sent again.
                    if (parameter.value != Parameter.normalizedValue(value, parameter.type))
                    {
                        parameter.value = value;
                        if (send)
                        {
                            var activity = (MainActivity)Activity;
                            if (activity != null && activity.IsConnected())
                            {
                                activity.BellaVel().setControlValue(parameter.id, parameter.rack, parameter.module, parameter.value);
                            }
                        }
                    }

                    if (valueText != null)
                    {
                        this.Activity?.RunOnUiThread(() => { valueText.Text = parameter.value.ToString("0.##"); });
                    }
                };
            }

            // In mapping mode the bar is disabled and taps go to the mapping layout; otherwise
            // touches are passed to the bar's own OnTouchEvent.
            if (mappingMode)
            {
                progress.Enabled = false;
            }
            else
            {
                progress.Touch += (object sender, View.TouchEventArgs e) =>
                {
                    progress.OnTouchEvent(e.Event);
                };
            }

            // Removed again before the next redraw.
            Action<float> valueChanged = (float value) =>
            {
                // send is false, so model-driven updates move the bar without sending the value
                // back.
                progress.SetProgressF(value, false);
            };
            parameter.ValueChanged += valueChanged;
            m_removeParamHandlers.Add(() => parameter.ValueChanged -= valueChanged);

            return view;
        }

        /// <summary>
        /// Registers the view for mapping highlights and sets its title. In mapping mode it marks
        /// the view if it is the current target and shows the mapped CC or the no-controller text.
        /// The close view shows only while a CC is set, the text follows MappingChanged, and
        /// clearing and target selection are wired up.
        /// </summary>
        void SetGeneralViews(Parameter parameter, View view)
        {
            m_paramViews[parameter.id] = view;
            var _mappingLayout = view.FindViewById<View>(Resource.Id.knob_mapping_layout);
            if (mappingMode)
            {
                if (racksModel.ParameterMappingId == parameter.id)
                {
                    MarkForMapping(view);
                }
                else
                {
                    UnmarkFromMapping(view);
                }

                // The clear control asks the device to drop the parameter's mapping; the label
                // changes once MappingChanged fires.
                var _mapping = view.FindViewById<View>(Resource.Id.knob_mapping_clear);
                if (_mapping != null)
                {
                    _mapping.Clickable = true;
                    _mapping.Click += (a, b) =>
                    {
                        var activity = ((MainActivity)Activity);
                        activity?.BellaVel()?.clearControlMapping(parameter.id);
                    };
                }

                var valueSet = parameter.mappedCC.HasValue;

                var midi_value = view.FindViewById<TextView>(Resource.Id.knob_mapping_value);
                midi_value.Text = MappedString(parameter.mappedCC);
                var clear = view.FindViewById<TextView>(Resource.Id.knob_mapping_close);
                if (valueSet)
                {
                    clear.Visibility = ViewStates.Visible;
                }
                else
                {
                    clear.Visibility = ViewStates.Gone;
                }
                Action<int?> mappingChanged = delegate (int? value)
                {
                    this.Activity?.RunOnUiThread(() =>
                    {
                        midi_value.Text = MappedString(value);
                        if (value.HasValue)
                        {
                            clear.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            clear.Visibility = ViewStates.Gone;
                        }
                    });
                };
                parameter.MappingChanged += mappingChanged;
                m_removeParamHandlers.Add(() => parameter.MappingChanged -= mappingChanged);

                // Acts only on Up, so one tap toggles once. Tapping the current target sets the
                // model's target to 0 and unmarks the view. Tapping another view makes it the
                // target, marks it and enables mapping for it on the device.
                _mappingLayout.Touch += (object sender, View.TouchEventArgs e) =>
                {
                    if (e.Event.Action == MotionEventActions.Up)
                    {
                        if (racksModel.ParameterMappingId == parameter.id)
                        {
                            racksModel.ParameterMappingId = 0;
                            UnmarkFromMapping(view);
                        }
                        else
                        {
                            racksModel.ParameterMappingId = parameter.id;
                            MarkForMapping(view);

                            var activity = ((MainActivity)Activity);
                            if (activity != null)
                            {
                                activity.BellaVel().setControlMappingEnabledAsync(parameter.id, true);
                            }
                        }

                    }
                };
            }

            var _name = view.FindViewById<TextView>(Resource.Id.titleText);
            if (_name != null)
            {
                _name.Text = parameter.title;
            }

        }

        /// <summary>
        /// Builds a momentary button with its value text hidden. Pressing sends max, and releasing
        /// sends min unless serverValue equals max. The selected state shows whether the value is
        /// max.
        /// </summary>
        private View GetViewForButton(Parameter parameter, LayoutInflater inflater, View convertView, ViewGroup parent)
        {
            View row = null;
            if (mappingMode)
            {
                row = inflater.Inflate(Resource.Layout.knobs_button_extend, parent, false);
            }
            else
            {
                row = inflater.Inflate(Resource.Layout.knobs_button, parent, false);
            }
            SetGeneralViews(parameter, row);

            var valueText = row.FindViewById<TextView>(Resource.Id.valueText);
            if (valueText != null)
            {
                valueText.Visibility = ViewStates.Invisible;
            }

            var progress_back = row.FindViewById<View>(Resource.Id.knob_mapping_layout);

            // While held, incoming value changes still show max, so an update from the device does
            // not switch the button off under the finger.
            bool pressed = false;

            float serverValue = parameter.min;
            
            if (!mappingMode)
            {
                progress_back.Touch += (object sender, View.TouchEventArgs e) =>
                {
                    switch (e.Event.Action)
                    {
                        case MotionEventActions.Down:
                        // Move falls through with Down, so every move event sends max again.
                        case MotionEventActions.Move:
                            pressed = true;
                            parameter.value = parameter.max;
                            var activity = (MainActivity)Activity;
                            if (activity != null && activity.IsConnected())
                            {
                                activity.BellaVel().setControlValue(parameter.id, parameter.rack, parameter.module, parameter.value);
                            }
                            valueText.Text = parameter.value.ToString("0");
                            progress_back.Selected = true;
                            break;
                        case MotionEventActions.Up:
                        case MotionEventActions.Cancel:
                            pressed = false;
                            if (serverValue == parameter.max)
                            {
                                parameter.value = parameter.max;
                            }
                            else
                            {
                                parameter.value = parameter.min;
                            }
                            var activity2 = (MainActivity)Activity;
                            if (activity2 != null && activity2.IsConnected())
                            {
                                activity2.BellaVel().setControlValue(parameter.id, parameter.rack, parameter.module, parameter.value);
                            }
                            valueText.Text = parameter.value.ToString("0");
                            progress_back.Selected = parameter.value == parameter.max;

                            break;
                    }
                };
            }

            // Any value other than max, unless pressed, snaps the parameter to min, e.g. 0.4 on a
            // 0..1 button becomes 0.
            Action<float> valueChanged = (float value) =>
            {
                this.Activity?.RunOnUiThread(() =>
                {
                    if (value == parameter.max || pressed)
                    {
                        parameter.value = parameter.max;
                    }
                    else
                    {
                        parameter.value = parameter.min;
                    }
                    valueText.Text = parameter.value.ToString("0");
                    progress_back.Selected = parameter.value == parameter.max;
                });
            };
            parameter.ValueChanged += valueChanged;
            m_removeParamHandlers.Add(() => parameter.ValueChanged -= valueChanged);

            return row;
        }

        /// <summary>
        /// Divides by display density and truncates: 300 px at density 2.0 gives 150.
        /// </summary>
        private int ConvertPixelsToDp(float pixelValue)
        {
            return (int)((pixelValue) / Resources.DisplayMetrics.Density);
        }

        /// <summary>
        /// Builds a stepped control whose model gets the float range and value truncated to int (a
        /// max of 12.7 becomes 12). The bar shows the complement of the model's normalized
        /// progress, so its direction is flipped relative to the model.
        /// </summary>
        private View GetViewForInt(Parameter parameter, LayoutInflater inflater, View convertView, ViewGroup parent)
        {
            View row = null;
            if (mappingMode)
            {
                row = inflater.Inflate(Resource.Layout.knobs_page_extend, parent, false);
            }
            else
            {
                row = inflater.Inflate(Resource.Layout.knobs_page, parent, false);
            }

            SetGeneralViews(parameter, row);

            var valueText = row.FindViewById<TextView>(Resource.Id.valueText);
            if (valueText != null)
            {
                valueText.Text = parameter.value.ToString("0");
            }

            var progress = row.FindViewById<VerticalIntSeekBar>(Resource.Id.seekBar);

            if (progress != null)
            {
                progress.model.Max = (int)parameter.max;
                progress.model.Min = (int)parameter.min;
                progress.model.Progress = (int)parameter.value;
                progress.ProgressNormalized = 1.0f - progress.model.NormalizedProgress();

                // Same rule as the float slider: only a value that differs from the normalized
                // stored one is stored, and it is sent only when send is true and the device is
                // connected.
                progress.model.ProgressChanged += delegate (int value, bool send)
                {
                    if (parameter.value != Parameter.normalizedValue(value, parameter.type))
                    {
                        parameter.value = value;
                        if (send)
                        {
                            var activity = (MainActivity)Activity;
                            if (activity != null && activity.IsConnected())
                            {
                                activity.BellaVel().setControlValue(parameter.id, parameter.rack, parameter.module, parameter.value);
                            }
                        }
                    }

                    if (valueText != null)
                    {
                        this.Activity?.RunOnUiThread(() => { valueText.Text = parameter.value.ToString("0"); });
                    }
                };
            }

            if (mappingMode)
            {
                progress.Enabled = false;
            }
            else
            {
                // knob_prev_page steps the bar with Up and knob_next_page with Down.
                var _down = row.FindViewById<View>(Resource.Id.knob_prev_page);
                if (_down != null)
                {
                    _down.Clickable = true;
                    _down.Click += (a, b) =>
                    {
                        progress.Up();
                    };
                }

                var _up = row.FindViewById<View>(Resource.Id.knob_next_page);
                if (_up != null)
                {
                    _up.Clickable = true;
                    _up.Click += (a, b) =>
                    {
                        progress.Down();
                    };
                }

                progress.Touch += (object sender, View.TouchEventArgs e) =>
                {
                    progress.OnTouchEvent(e.Event);
                };
            }

            // Updates the model and the bar with send false, so changes from the device are shown
            // without being sent back.
            Action<float> valueChanged = (float value) =>
            {
                this.Activity?.RunOnUiThread(() =>
                {
                    progress.model.SetProgress((int)value, false);
                    progress.SetProgressNormalized(1.0f - progress.model.NormalizedProgress(), false);
                });
            };
            parameter.ValueChanged += valueChanged;
            m_removeParamHandlers.Add(() => parameter.ValueChanged -= valueChanged);

            return row;
        }

        /// <summary>
        /// Shows the CC number, e.g. 74 as '74', or the no_midi_controller string when none is
        /// mapped.
        /// </summary>
        private string MappedString(int? value)=> value?.ToString() ?? GetString(Resource.String.no_midi_controller);  
        }
}
