/*
 * Adds one-step changes to an integer range, plus conversions between the current value, a 0 to 1
 * fraction and a pixel length, all measured from Min over Max − Min.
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

namespace bellavel
{
    public class ProgressModelInt : ProgressModel<int>
    {

        public int Distance()
        {
            return Max - Min;
        }

        /// <summary>
        /// Steps by one and stops at Max. At Max the value does not change, so no ProgressChanged
        /// is raised.
        /// </summary>
        public void Up()
        {
            int val = Progress + 1;

            if(val > Max)
            {
                val = Max;
            }

            Progress = val;

        }

        public void Down()
        {
            int val = Progress - 1;

            if (val < Min)
            {
                val = Min;
            }

            Progress = val;
        }


        /// <summary>
        /// Maps a position out of size onto the range, truncating; for example Min 0, Max 10,
        /// position 3, size 4 gives 7.
        /// </summary>
        public int ProgressFromRange(int position, int size)
        {
            return (int)(Min + position * 1.0f / size * Distance());

        }

        public float NormalizedProgress()
        {
            return (Progress - Min) * 1.0f / Distance();
        }

        public int ProgressFromNormalized(float value)
        {
            // Rounds to nearest with ties to even. For example, Min 0, Max 10 and value 0.25 give
            // 2.5, which rounds to 2.
            return (int)Math.Round(Min + value * Distance());
        }

        /// <summary>
        /// For example, Min 0, Max 10, Progress 4 and size 200 give 80, with any fraction
        /// truncated.
        /// </summary>
        public int ProgressInRange(int size)
        {
            return (int)(size * ((Progress - Min) * 1.0f / Distance()));
        }
  
    }
}
