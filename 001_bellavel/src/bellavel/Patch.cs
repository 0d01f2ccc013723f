using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace bellavel
{
    /// <summary>
    /// Read-only view of one item (patch) JSON object, like Category. A null token is an invalid
    /// patch: its UID is 0 ("no patch") and its flags are false.
    /// </summary>
    public struct Patch
    {
        public JToken patch;
        public bool Valid => patch != null && patch.Type == JTokenType.Object;
        public int Id => Valid ? patch.Value<int?>("id") ?? 0 : 0;
        public int CategoryId => Valid ? patch.Value<int?>("category_id") ?? 0 : 0;
        public string CategoryName => Str("category_name");
        public string Name => Str("name");
        public string Author => Str("author");
        public string Description => Str("description") ?? "";
        public string Image { get { var image = Str("image"); return string.IsNullOrEmpty(image) ? null : image; } }
        public string ImageStamp => Str("image_stamp");

        /// <summary>
        /// Hash of unique_id, or 0 when it is missing, as Category.UID; valid within one process.
        /// </summary>
        public int UID
        {
            get
            {
                var _id = Str("unique_id");
                return _id == null ? 0 : _id.GetHashCode();
            }
        }

        public List<string> Tags => (Valid ? patch["tags"] as JArray : null)?.Select(t => t.ToString()).ToList();
        public bool UsesMidiKeyboard => Flag("uses_midi_keyboard");
        public bool UsesParamControlsHint => Flag("uses_param_controls_hint");
        public bool RequiresConfirmation => Flag("requires_confirmation");
        public bool HasMidiControls => Valid && patch["midi_controls"] is JArray controls && controls.Count > 0;

        /// <summary>
        /// Case-insensitive match of the search text in the name, author, category name or any tag.
        /// </summary>
        public bool Contains(string search)
        {
            if (!Valid || string.IsNullOrEmpty(search))
                return Valid;
            Func<string, bool> has = s => s != null && s.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0;
            return has(Name) || has(Author) || has(CategoryName) || (Tags?.Any(has) ?? false);
        }

        string Str(string key) => Valid ? patch[key]?.ToString() : null;
        bool Flag(string key) => Valid && (patch.Value<bool?>(key) ?? false);

        public Patch(JToken patch)
        {
            this.patch = patch;
        }

        public static implicit operator Patch(JToken value)
        {
            return new Patch(value);
        }
    }
}
