/*
 * A vertical slider over an integer ProgressModelInt that draws only a square thumb drawable, with
 * Max at the top and Min at the bottom. visualProgress is the thumb's top-down fraction. During a
 * drag it follows the finger exactly, and when the finger lifts or code sets the value it snaps to
 * the model's rounded integer. Up and Down do nothing while a drag is in progress.
 */
using System;
using System.Runtime;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Content.Res;
using Android.Support.V7.Widget;

namespace bellavel
{
    public class VerticalIntSeekBar : AppCompatSeekBar
    {
        /// <summary>
        /// Holds the thumb drawable, read from the first VerticalIntSeekBar styled attribute.
        /// </summary>
        Drawable item;

        /// <summary>
        /// value is a top-down fraction, so it is inverted before mapping. For example, Min 0, Max
        /// 10 and value 0.3 give model value 7 and visualProgress 0.3.
        /// </summary>
        public void SetProgressNormalized(float value, bool send)
        {
            model.SetProgress(model.ProgressFromNormalized(1.0f - value), send);

            // During a drag the thumb keeps following the finger instead of snapping to the
            // rounded model value.
            if(!userChanging)
            {
                visualProgress = 1.0f - model.NormalizedProgress();

                Invalidate();
            }
        }
        public float ProgressNormalized { get { return visualProgress; } set {  SetProgressNormalized(value, true); } }

        public ProgressModelInt model = new ProgressModelInt();
        float visualProgress;
            
        bool userChanging = false;

        public VerticalIntSeekBar(Context context) : base(context)
        {
            Initialize(context, null);
        }

        public VerticalIntSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public VerticalIntSeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context, attrs);
        }

        private void Initialize(Context context, IAttributeSet attrs)
        {

            // Exceptions from reading the attribute are caught and ignored, leaving item unset.
            try
            {
                TypedArray styles = context.ObtainStyledAttributes(attrs, Resource.Styleable.VerticalIntSeekBar);
                item = styles.GetDrawable(0);
                styles.Recycle();
            }
            catch (Exception e) { }
        }

        public void Up()
        {
            if (userChanging) return;

            model.Up();
            visualProgress = 1.0f - model.NormalizedProgress();
            Invalidate();
        }

        public void Down()
        {
            if (userChanging) return;
            model.Down();
            visualProgress = 1.0f - model.NormalizedProgress();
            Invalidate();
        }

        void setup()
        {

        }

        protected override void OnDraw(Canvas canvas)
        {
            var thumbSize = 0;

            // base.OnDraw is not called, so only the thumb is painted. With thumbSize 0 the thumb
            // is a Width by Width square whose top moves from 0 to Height − Width. For example,
            // Height 240, Width 40 and visualProgress 0.5 give bounds 0, 100, 40, 140.
            int thumbAmount = (int)((Height - (Width - thumbSize * 2) - (thumbSize * 2)) * visualProgress);

            item.SetState(GetDrawableState());

            item.SetBounds(thumbSize, thumbSize - thumbSize + thumbAmount, Width - thumbSize, (Width - thumbSize + thumbAmount));

            item.Draw(canvas);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled)
                return false;

            var y = e.GetY();

            switch (e.Action)
            {
                case MotionEventActions.Down:
                case MotionEventActions.Move:
                    userChanging = true;
                    var thumbSize = 0;
                    var thumbLength = Width - thumbSize * 2;

                    // The top Width pixels map to 0 and y below Height maps to 1. In between, y is
                    // measured from Width over Height − Width, so Width 40, Height 240 and y 140
                    // give 0.5.
                    if (y < thumbLength)
                        visualProgress = 0;
                    else if (y > Height)
                        visualProgress = 1;
                    else
                    {
                        y -= thumbLength;
                        visualProgress = (y / (Height - thumbLength));
                    }

                    SetProgressNormalized(visualProgress, true);
                    OnSizeChanged(Width, Height, 0, 0);


                    break;
                // Ending the drag clears userChanging before resending, so the thumb snaps to the
                // model's integer value.
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    userChanging = false;
                    SetProgressNormalized(visualProgress, true);
                    this.Invalidate();
                    break;
                default:
                    break;
            }


            // Once the view is enabled, every action is consumed.
            return true;

        }
    }
}
