/*
 * Keeps the keyboard's octave position and the on/off state of notes reported by a connected
 * client. The octave index runs from 0 to 9 and starts at 5. It is read from the default shared
 * preferences when the model is built and written back on every change. Two static seven-slot
 * tables give each semitone a name and a row, and WhiteNote and NoteToName look notes up in them.
 * Once AddHandlers has subscribed to a client, each note-change value updates the note states and
 * then raises ButtonStateChanged.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Util;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using nornevel;
using System;
using System.Collections.Generic;
using Java.Lang;
using Exception = System.Exception;
using BluetoothException = System.Exception;
using Android.Preferences;

namespace bellavel
{
    public class PianoModel
    {
        public static string CurrentOctaveTag = "CurrentOctaveTag";

        private MainActivity activity;

        /// <summary>
        /// Upper row of the key layout. The two entries with offset 0 are gaps and never match a
        /// note, because note offsets run from 1 to 12.
        /// </summary>
        public static readonly ButtonData[] TopButtons = {
            new ButtonData(2, "C#"),
            new ButtonData(4, "D#"),
            new ButtonData(0, ""),
            new ButtonData(7, "F#"),
            new ButtonData(9, "G#"),
            new ButtonData(11, "A#"),
            new ButtonData(0, ""),
        };

        /// <summary>
        /// Lower row. Each offset is the semitone within the octave plus one, so C is 1 and B is
        /// 12.
        /// </summary>
        public static readonly ButtonData[] BottomButtons = {
            new ButtonData(1, "C"),
            new ButtonData(3, "D"),
            new ButtonData(5, "E"),
            new ButtonData(6, "F"),
            new ButtonData(8, "G"),
            new ButtonData(10, "A"),
            new ButtonData(12, "B"),
        };

        public static bool WhiteNote(int note)
        {
            // The double modulo keeps negative notes in range: -1 gives (-1 + 12) % 12 + 1 = 12,
            // which is B, so it counts as white.
            return Array.Exists(BottomButtons, b => b.offset == (note % 12 + 12) % 12 + 1);
        }

        /// <summary>
        /// Name with the MIDI octave, so 60 is "C4"; notes outside 0 to 127 get an empty name.
        /// </summary>
        public static string NoteToName(int note)
        {
            if (note < 0 || note > 127)
            {
                return "";
            }
            // Offsets run from 1 to 12. An offset not in BottomButtons, such as 2 for note 61,
            // falls through to TopButtons; this relies on an unmatched Find result having a null
            // name.
            int offset = note % 12 + 1;
            var button = Array.Find(BottomButtons, b => b.offset == offset);
            if (button.name == null)
            {
                button = Array.Find(TopButtons, b => b.offset == offset);
            }
            // Integer division gives the octave: 61 / 12 - 1 = 4, so 61 is "C#4", and 0 is "C-1".
            return button.name + (note / 12 - 1);
        }

        private Dictionary<int, int> m_notes = new Dictionary<int, int>();
        public NoteState states = new NoteState();

        public Action<int> OctaveChanged;
        public Action<int, int> ButtonStateChanged;

        /// <summary>
        /// The index range is 0 to octavesCount - 1, and index 5 is octave 0.
        /// </summary>
        private int octavesCount = 10;
        private int current = 5;

        public PianoModel(MainActivity activity)
        {
            this.activity = activity;
            Load();
        }

        public int OctaveIndex()
        {
            return current;
        }

        public int Octave()
        {
            // Index 5 is octave 0, so the index range 0 to 9 maps to octaves -5 to 4.
            return current - 5;
        }

        public bool isNoteOn(int note)
        {
            return states.isNoteOn(note);
        }

        public void OctaveDown()
        {
            current--;
            if (current < 0)
            {
                current = 0;
            }

            Save();
            // Listeners get the index, not the signed octave from Octave().
            OctaveChanged?.Invoke(current);
        }

        public void OctaveUp()
        {
            current++;
            if (current >= octavesCount)
            {
                current = octavesCount - 1;
            }

            Save();
            OctaveChanged?.Invoke(current);
        }

        public void RestoreOctave()
        {
            // Listeners are not notified here; only the index and the saved value change.
            current = 5;
            Save();
        }

        private void Save()
        {
            var sharedPref = PreferenceManager.GetDefaultSharedPreferences(this.activity).Edit();
            sharedPref.PutInt(CurrentOctaveTag, current);
            // Apply writes the preference in the background without waiting for it.
            sharedPref.Apply();
        }

        private void Load()
        {
            var sharedPref = PreferenceManager.GetDefaultSharedPreferences(this.activity);
            // When nothing is saved yet, the field's initial value of 5 is kept.
            current = sharedPref.GetInt(CurrentOctaveTag, current);
        }

        /// <summary>
        /// Removing from a client that never had the handler added changes nothing.
        /// </summary>
        public void RemoveHandlers(AwaitableClient client)
        {
            if (client != null)
            {
                client.ValueChangedReceived -= ValueChangedReceived;
            }
        }

        public void AddHandlers(AwaitableClient client)
        {
            if (client != null)
            {
                client.ValueChangedReceived += ValueChangedReceived;
            }
        }

        private void ValueChangedReceived(object sender, ValueChangedArgs e)
        {
            if (e.ValueId == (int)ValueId.VALUE_NOTE_CHANGED)
            {
                int note = e.Argument;
                int state = e.Value.GetInt();

                // Any nonzero state counts as on, but ButtonStateChanged still gets the raw state.
                states.setNoteState(note, state != 0);
                ButtonStateChanged?.Invoke(note, state);
            }
        }
    }
}
