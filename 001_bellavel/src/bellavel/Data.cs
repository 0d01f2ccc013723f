using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using nornevel;

namespace bellavel
{
    /// <summary>
    /// What the app knows about the connected device: its info, categories, the patches fetched per
    /// category, the active patch and the last opened one. Client callbacks reach it from
    /// background threads, so state is guarded by a lock and events are raised outside it.
    /// </summary>
    public class Data
    {
        readonly object sync = new object();

        JArray categories = new JArray();
        Dictionary<int, JArray> patches = new Dictionary<int, JArray>();
        JToken activePatch = null;
        JToken lastPatchOpened = null;

        public event Action<JArray> CategoriesChanged;
        public event Action<int, JArray> PatchesChanged;

        public string ServerVersion { get; private set; }
        public string HardwareVersion { get; private set; }
        public string HardwareSerialNum { get; private set; }
        public string IPs { get; private set; }

        /// <summary>
        /// Set before the device confirms a start (see MainActivity.StartPatch) and corrected by
        /// UpdateActive once the active item is fetched.
        /// </summary>
        public bool ActivePatchStarted { get; set; }

        /// <summary>
        /// True until categories are fetched, and again after a boot or a USB import.
        /// </summary>
        public bool NeedToUpdateCategories { get; set; } = true;

        public JToken ActivePatch { get { lock (sync) return activePatch; } }
        public int ActivePatchUID => ((Patch)ActivePatch).UID;
        public JToken LastPatchOpened { get { lock (sync) return lastPatchOpened; } }
        public JArray Categories { get { lock (sync) return categories; } }

        public void Update(ConnectedArgs e)
        {
            ServerVersion = e.ServerVersion;
            HardwareVersion = e.HardwareVersion;
            HardwareSerialNum = e.HardwareSerialNum;
        }

        public void UpdateIPs(string ips)
        {
            IPs = ips;
        }

        public void OpeningPatch(JToken patch)
        {
            lock (sync) lastPatchOpened = patch;
        }

        /// <summary>
        /// A null token means nothing is playing.
        /// </summary>
        public void UpdateActive(JToken patch)
        {
            lock (sync) activePatch = (patch != null && patch.Type == JTokenType.Object) ? patch : null;
            ActivePatchStarted = ActivePatch != null;
        }

        public Category CategoryById(int id)
        {
            lock (sync) return categories.FirstOrDefault(c => ((Category)c).Id == id);
        }

        /// <summary>
        /// New categories may hold other patches, so the cached patch lists are dropped with them.
        /// </summary>
        public void UpdateCategories(JArray newCategories)
        {
            lock (sync)
            {
                categories = newCategories;
                patches.Clear();
                NeedToUpdateCategories = false;
            }
            CategoriesChanged?.Invoke(newCategories);
        }

        public bool ShouldUpdatePatches(int category)
        {
            lock (sync) return !patches.ContainsKey(category);
        }

        public JArray PatchesForCategory(int category)
        {
            lock (sync) return patches.TryGetValue(category, out var list) ? list : null;
        }

        public void UpdatePatches(int category, JArray list)
        {
            lock (sync) patches[category] = list;
            PatchesChanged?.Invoke(category, list);
        }

        /// <summary>
        /// Looks in the active, the last opened and the fetched patches; null when none has the UID.
        /// </summary>
        public JToken PatchTokenByUID(int uid)
        {
            lock (sync)
            {
                foreach (JToken token in new[] { activePatch, lastPatchOpened }.Concat(patches.Values.SelectMany(p => p)))
                {
                    if (token != null && ((Patch)token).UID == uid)
                        return token;
                }
            }
            return null;
        }

        /// <summary>
        /// The UID of the item with these ids; throws when it is not known.
        /// </summary>
        public int ToPatchUID(int categoryId, int itemId)
        {
            lock (sync)
            {
                foreach (JToken token in new[] { activePatch, lastPatchOpened }.Concat(patches.Values.SelectMany(p => p)))
                {
                    Patch patch = token;
                    if (patch.Valid && patch.CategoryId == categoryId && patch.Id == itemId)
                        return patch.UID;
                }
            }
            throw new KeyNotFoundException($"No item {itemId} in category {categoryId}");
        }

        /// <summary>
        /// Removes the item from its category's list and lowers the category's count.
        /// </summary>
        public void PatchDeleted(int categoryId, int itemId)
        {
            JArray list;
            JArray changedCategories = null;
            lock (sync)
            {
                if (!patches.TryGetValue(categoryId, out list))
                    list = null;
                else
                    list = new JArray(list.Where(t => ((Patch)t).Id != itemId));
                if (list != null)
                    patches[categoryId] = list;
                Category category = categories.FirstOrDefault(c => ((Category)c).Id == categoryId);
                if (category.Valid && category.Count > 0)
                {
                    category.Count = category.Count - 1;
                    changedCategories = categories;
                }
            }
            if (list != null)
                PatchesChanged?.Invoke(categoryId, list);
            if (changedCategories != null)
                CategoriesChanged?.Invoke(changedCategories);
        }

        /// <summary>
        /// Drops cached categories and patches (the device booted), so they are fetched again.
        /// </summary>
        public void Clear()
        {
            lock (sync)
            {
                categories = new JArray();
                patches.Clear();
                NeedToUpdateCategories = true;
            }
        }
    }
}
