/*
 * A vertical slider for a float range MinF to MaxF, with MaxF at the top and MinF at the bottom.
 * It keeps the base SeekBar's integer Progress in pixels measured down from the top. OnDraw sets
 * the base Max to the view height and draws a square thumb drawable at that pixel position, and
 * touch converts y into both Progress and the float value. ProgressChangedF is raised only when
 * the float value changes.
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
    public class VerticalSeekBar : AppCompatSeekBar
    {
        Drawable item;
        public Action<float, bool> ProgressChangedF;

        public float MinF { get { return min; } set { min = value; } }
        public float MaxF { get { return max; } set { max = value; } }

        /// <summary>
        /// Updates the pixel Progress and raises ProgressChangedF only on a change. For example,
        /// MinF 0, MaxF 1, value 0.25 and Max 200 give Progress 200 − 50 = 150.
        /// </summary>
        public void SetProgressF(float value, bool send)
        {
            float last = progressf;
            progressf = value;

            if (last != progressf)
            {
                float mul = (progressf - MinF) / (MaxF - MinF);
                Progress = Max - (int)(Max * mul);

                ProgressChangedF?.Invoke(progressf, send);
            }
        }

        public float ProgressF { get { return progressf; } set { SetProgressF(value, true); } }
        private float min;
        private float max;
        private float progressf;

        public VerticalSeekBar(Context context) : base(context)
        {
            Initialize(context, null);
        }

        public VerticalSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public VerticalSeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context, attrs);
        }

        private void Initialize(Context context, IAttributeSet attrs)
        {

            try
            {
                TypedArray styles = context.ObtainStyledAttributes(attrs, Resource.Styleable.VerticalSeekBar);
                item = styles.GetDrawable(0);
                styles.Recycle();
            }
            catch (Exception e) { }
        }

        void setup()
        {

        }

        protected override void OnDraw(Canvas canvas)
        {
            // Max follows the height so that Progress is in pixels, and the pixel position is
            // recomputed from ProgressF whenever the height changes.
            if (Max != Height)
            {
                float vis = (ProgressF - MinF) / (MaxF - MinF);
                Max = Height; // not works in constructor
                Progress = Max - (int)(Max * vis);
            }

            var thumbSize = 0;

            // thumbAmount is the thumb's top, (Height − Width) × Progress / Max. For example,
            // Height 240, Width 40, Progress 120 and Max 240 give 100.
            int thumbAmount = (int)((Height - (Width - thumbSize * 2) - (thumbSize * 2)) * ((float)Progress / Max));

            item.SetState(GetDrawableState());

            item.SetBounds(thumbSize, thumbSize - thumbSize + thumbAmount, Width - thumbSize, (Width - thumbSize + thumbAmount));

            item.Draw(canvas);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled)
                return false;

            // A Move above or below the view is refused, leaving the value where it last was.
            if (e.Action == MotionEventActions.Move && (e.GetY() < 0 || Height < e.GetY()))
                return false;


            switch (e.Action)
            {
                case MotionEventActions.Down:
                case MotionEventActions.Up:
                case MotionEventActions.Move:

                    var thumbSize = 0;
                    var thumbLength = Width - thumbSize * 2;

                    var y = e.GetY();
                    if (y < thumbLength)
                    {
                        // Setting Progress after SetProgressF pins the pixel position even when
                        // the float value did not change.
                        SetProgressF(MaxF, true);
                        Progress = 0;
                    }
                    else if (y > Height)
                    {
                        SetProgressF(MinF, true);
                        Progress = Max;
                    }
                    else
                    {
                        // For example, with Width 40, Height 240 and Max 240, y 90 becomes 50,
                        // Progress becomes 60 and v becomes 0.75, and MinF 0 with MaxF 2 gives
                        // 1.5.
                        y -= thumbLength;
                        Progress = (int)(Max * (y / (Height - thumbLength)));
                        float v = 1.0f - y / (Height - thumbLength);

                        SetProgressF(MinF + (MaxF - MinF) * v, true);
                    }

                    OnSizeChanged(Width, Height, 0, 0);

                    break;
                // Cancel leaves the last value in place, as this class keeps no drag state.
                case MotionEventActions.Cancel:
                default:
                    break;
            }


            return true;

        }
    }
}
