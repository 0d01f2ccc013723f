/*
 * Wraps a JSON token for a category and reads its fields on demand; the setter of Count writes
 * into the wrapped token itself.
 */
using System;
using Newtonsoft.Json.Linq;

namespace bellavel
{
    public struct Category
    {
        public JToken item;
        /// <summary>
        /// Check Valid before the other members: Id, UID, Count and CountString read through item
        /// and fail when it is null.
        /// </summary>
        public bool Valid => item != null;
        public int Id => item.Value<int>("id");
        public string Name => item["name"]?.ToString();
        /// <summary>
        /// Hash of the unique_id string, or 0 when the field is absent.
        /// </summary>
        public int UID {
            get
            {
                var _name = item["unique_id"]?.ToString();
                if (_name == null)
                {
                    return 0;
                }
                return _name.GetHashCode();
            }
        }

        public int Count { get => item.Value<int>("count"); set => item["count"] = value; }

        /// <summary>
        /// Picks no_items for 0, singular_item for 1, and otherwise plural_items with {#} replaced
        /// by the count, e.g. 5 with "{#} items" gives "5 items"; null when strings or the chosen
        /// entry is missing.
        /// </summary>
        public string CountString()
        {
            var _count = Count;
            string _items_count = null;

            var _strings = item["strings"];

            if (_strings != null)
            {
                if (_count == 0)
                {
                    _items_count = _strings["no_items"]?.ToString();
                }
                else if (_count == 1)
                {
                    _items_count = _strings["singular_item"]?.ToString();
                }
                else
                {
                    _items_count = _strings["plural_items"]?.ToString();
                    if (_items_count != null)
                    {
                        _items_count = _items_count.Replace("{#}", _count.ToString());
                    }
                }
            }

            return _items_count;
        }

        public Category(JToken item)
        {
            this.item = item;
        }

        public static implicit operator Category(JToken value)
        {
            return new Category(value);
        }
    }
}
