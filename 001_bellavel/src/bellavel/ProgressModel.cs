/*
 * Holds a minimum, a maximum and a current value of a struct type, and raises ProgressChanged only
 * when the current value actually changes.
 */
using System;
using System.Collections.Generic;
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
    public class ProgressModel<T> where T : struct
    {
        protected T min; public T Min { get { return min; } set { min = value; } }
        protected T max; public T Max { get { return max; } set { max = value; } }
        protected T progress;

        public Action<T, bool> ProgressChanged;

        /// <summary>
        /// Stores value without clamping it to Min or Max. It invokes ProgressChanged with the new
        /// value and the caller's send flag only when the value differs by default equality. The
        /// Progress setter passes send as true.
        /// </summary>
        public void SetProgress(T value, bool send)
        {
            T last = progress;
            progress = value;

            if(!EqualityComparer<T>.Default.Equals(last, progress))
            {
                ProgressChanged?.Invoke(progress, send);
            }

        }

        public T Progress { get { return progress; } set { SetProgress(value, true); } }


    }
}
