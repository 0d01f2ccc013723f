using System.Collections.Generic;
using Android.App;
using Android.Content;
using Newtonsoft.Json.Linq;

namespace bellavel
{
    /// <summary>
    /// Dialog over a patch token listing its MIDI controls ("midi_controls": objects with name and
    /// cc), one line each with the controller number it listens to.
    /// </summary>
    public class ParamsFragment
    {
        MainActivity activity;
        Patch patch;

        public ParamsFragment(MainActivity activity, JToken patch)
        {
            this.activity = activity;
            this.patch = patch;
        }

        public void Show()
        {
            var lines = new List<string>();
            if (patch.Valid && patch.patch["midi_controls"] is JArray controls)
            {
                foreach (JToken control in controls)
                {
                    if (control is JObject)
                    {
                        // A control with no controller number gets the "no controller" text.
                        var cc = control.Value<int?>("cc");
                        lines.Add(string.Format("{0}: {1}", control["name"], cc.HasValue ? "CC " + cc : activity.GetString(Resource.String.no_midi_controller)));
                    }
                    else
                    {
                        lines.Add(control.ToString());
                    }
                }
            }

            new AlertDialog.Builder(activity)
                .SetTitle(patch.Name)
                .SetMessage(string.Join("\n", lines))
                .SetPositiveButton("OK", (dialog, args) => ((IDialogInterface)dialog).Dismiss())
                .Show();
        }
    }
}
