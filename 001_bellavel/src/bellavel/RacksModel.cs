/*
 * Loads the racks tree from the connected client, keeps it in racks, and tracks which display page
 * is current. The page index is saved in the default shared preferences. Changes to racks run
 * under lock(this) because they come from async client event handlers. The constructor works out
 * how many parameters fit on one page from the screen height and passes that count into every tree
 * update. Client events re-fetch the changed object by id, or apply a value or mapping change
 * directly. Page notifications are debounced to one second, so a burst of events produces one
 * PageChanged.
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
using System.Globalization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Java.Lang;
using Exception = System.Exception;
using BluetoothException = System.Exception;
using Android.Preferences;

namespace bellavel
{
    public class RacksModel
    {
        public static string CurrentKnobsPageTag = "CurrentKnobsPageTag";

        /// <summary>
        /// Number of parameters per display page, worked out in the constructor from the screen
        /// height.
        /// </summary>
        private int itemsCount;
        private int currentPage;
        private MainActivity activity;
        /// <summary>
        /// tokenSource, token and oldEventRequest debounce the delayed PageChanged; each new
        /// request cancels the pending one.
        /// </summary>
        private CancellationTokenSource tokenSource = new CancellationTokenSource();
        private CancellationToken token;
        private Task oldEventRequest;

        /// <summary>
        /// Guarded by lock(this) wherever it is changed.
        /// </summary>
        public Racks racks = new Racks();

        public Action UpdateStarted;
        public Action UpdateFinished;
        public Action<int> PageChanged;
        public Action<int, int> ParameterMappingChanged;

        internal int _parameterMappingId;
        /// <summary>
        /// Raises ParameterMappingChanged with the old and new ids before storing, so handlers
        /// still read the old value from the property.
        /// </summary>
        public int ParameterMappingId
        {
            get
            {
                return this._parameterMappingId;
            }
            set
            {
                if (this._parameterMappingId != value)
                {
                    this.ParameterMappingChanged?.Invoke(this._parameterMappingId, value);
                    this._parameterMappingId = value;
                }
            }
        }

        public RacksModel(MainActivity activity)
        {
            this.activity = activity;

            var metrics = this.activity.Resources.DisplayMetrics;
            float width = metrics.WidthPixels;
            float height = metrics.HeightPixels;
            // Swaps the sides so height is the longer one, which makes the count the same in
            // either orientation.
            if (width > height)
            {
                int temp = (int)width;
                width = height;
                height = temp;
            }

            var strokeSize = this.activity.Resources.GetDimensionPixelSize(Resource.Dimension.knob_parameter_stroke_width);
            var boardSize = this.activity.Resources.GetDimensionPixelSize(Resource.Dimension.knob_size);
            var marginSize = this.activity.Resources.GetDimensionPixelSize(Resource.Dimension.knobs_margin) * 2;
            var totalSize = boardSize + strokeSize;
            height -= totalSize;
            height -= marginSize;
            // One knob slot is reserved, plus the margin on both sides. A 1920 px height, 200 px
            // knob, 20 px stroke and 16 px margin give (1920 - 220 - 32) / 220 = 7. The cast comes
            // before the division, so the result is truncated.
            itemsCount = (int)height / totalSize;

            Load();
        }

        public void RestorePage()
        {
            currentPage = 0;
            Save();
        }

        private void Save()
        {
            var sharedPref = PreferenceManager.GetDefaultSharedPreferences(this.activity).Edit();
            sharedPref.PutInt(CurrentKnobsPageTag, currentPage);
            sharedPref.Apply();
        }

        private void Load()
        {
            var sharedPref = PreferenceManager.GetDefaultSharedPreferences(this.activity);
            currentPage = sharedPref.GetInt(CurrentKnobsPageTag, currentPage);
        }

        /// <summary>
        /// With no pages yet, the whole tree is fetched; otherwise listeners just get the current
        /// page at once.
        /// </summary>
        public void Update()
        {
            if (CountPages() == 0)
            {
                UpdateStarted?.Invoke();
                UpdateInternal();
            }
            else
            {
                SendPageChangedEvent(instant: true);
            }
        }

        private void SendPageChangedEvent(bool instant = false)
        {
            // Cancels a delayed event that is still waiting, so several calls within one second
            // yield only the last event.
            if (oldEventRequest != null && !oldEventRequest.IsCompleted && !oldEventRequest.IsCanceled)
            {
                tokenSource.Cancel();
            }

            lock (this)
            {
                // Stepping down and then up leaves an in-range index unchanged, but saves it and
                // raises PageChanged twice. An out-of-range index moves into range: index 7 with 3
                // pages becomes 0, then 1. With no pages, it ends at 0.
                NextPage();
                PreviousPage();
            }

            if (instant)
            {
                PageChanged?.Invoke(CurrentPageIndex());
            }
            else
            {
                tokenSource = new CancellationTokenSource();
                token = tokenSource.Token;
                // A local copy, so the continuation checks its own token and not one replaced by a
                // later call.
                var eventToken = token;
                oldEventRequest = Task.Delay(1000, eventToken).ContinueWith((t) => {
                    // ContinueWith runs even after a cancelled delay, so both checks are needed to
                    // keep a cancelled request silent.
                    if (!t.IsCanceled && !eventToken.IsCancellationRequested)
                    {
                        PageChanged?.Invoke(CurrentPageIndex());
                    }
                });
            }
        }

        /// <summary>
        /// Declared async void, so Update cannot await it or observe its exceptions.
        /// </summary>
        private async void UpdateInternal()
        {
            if (this.activity != null && this.activity.BellaVel() != null)
            {
                // The reply is UTF-8 JSON for the whole tree, and a null reply leaves the model
                // unchanged.
                var data = await this.activity.BellaVel().getValueExAsync(ValueId.VALUE_CONTROL, new Value());
                if (data == null)
                {
                    return;
                }

                var responseString = Encoding.UTF8.GetString(data, 0, data.Length);
                lock (this)
                {
                    this.racks.Update(JToken.Parse(responseString), this.itemsCount);
                }
                // Queues the debounced event, which checks the saved page index against the new
                // tree.
                SendPageChangedEvent();

                if (CountPages() > 0)
                {
                    PageChanged?.Invoke(currentPage);
                    UpdateFinished?.Invoke();
                }
                else
                {
                    // If there are still no pages, listeners are told after five seconds anyway,
                    // so once a reply has arrived UpdateFinished follows UpdateStarted even for an
                    // empty tree.
                    Task.Delay(5 * 1000).ContinueWith((task) => {
                        PageChanged?.Invoke(currentPage);
                        UpdateFinished?.Invoke();
                    });
                }
            }
        }

        private int ConvertPixelsToDp(float pixelValue)
        {
            return (int)((pixelValue) / this.activity.Resources.DisplayMetrics.Density);
        }

        public int CurrentPageIndex()
        {
            return currentPage;
        }

        /// <summary>
        /// Returns null when the saved index is past the last page.
        /// </summary>
        public Page CurrentPage()
        {
            lock (this)
            {
                return this.racks.GetPage(currentPage);
            }
        }

        public int CountPages()
        {
            lock (this)
            {
                return this.racks.CountPages();
            }
        }

        public void NextPage()
        {
            int count = CountPages();
            if (count == 0)
            {
                currentPage = 0;
            }
            else
            {
                // Moves to the lower index and wraps below 0 to count - 1; index 0 with 4 pages
                // gives 3.
                currentPage = (currentPage - 1 + count) % count;
            }

            Save();
            PageChanged?.Invoke(currentPage);
        }

        public void PreviousPage()
        {
            int count = CountPages();
            // Moves to the higher index and wraps past the end to 0; with no pages, it stays at 0.
            currentPage = currentPage + 1;
            if (currentPage >= count)
            {
                currentPage = 0;
            }

            Save();
            PageChanged?.Invoke(currentPage);
        }

        public void RemoveHandlers(AwaitableClient client)
        {
            if (client != null)
            {
                client.ControlValueChanged -= ControlValueChanged;
                client.ValueChangedReceived -= ValueChangedReceived;
                client.NewControlObjectCreated -= NewControlObjectCreated;
                client.ControlObjectChanged -= ControlObjectChanged;
                client.ControlObjectDeleted -= ControlObjectDeleted;
            }
        }

        /// <summary>
        /// Each added handler stays attached until RemoveHandlers is called with the same client.
        /// </summary>
        public void AddHandlers(AwaitableClient client)
        {
            if (client != null)
            {
                client.ControlValueChanged += ControlValueChanged;
                client.ValueChangedReceived += ValueChangedReceived;
                client.NewControlObjectCreated += NewControlObjectCreated;
                client.ControlObjectChanged += ControlObjectChanged;
                client.ControlObjectDeleted += ControlObjectDeleted;
            }
        }

        /// <summary>
        /// Fetches a single object by id as parsed JSON, or returns null if the client returns no
        /// data.
        /// </summary>
        public async Task<JToken> UpdateObject(AwaitableClient client, int id)
        {
            var data = await client.getValueExAsync(ValueId.VALUE_CONTROL, new IntegerValue(id));
            if (data != null)
            {
                var responseString = Encoding.UTF8.GetString(data, 0, data.Length);
                return JToken.Parse(responseString);
            }
            return null;
        }

        public async Task UpdateRack(AwaitableClient client, int id)
        {
            var token = await UpdateObject(client: client, id: id);
            if (token != null)
            {
                lock (this)
                {
                    // The fetched token goes to racks.Update with the page size, under the lock.
                    this.racks.Update(token, this.itemsCount);
                }
            }
        }

        public async Task UpdateModule(AwaitableClient client, int rackId, int id)
        {
            var token = await UpdateObject(client: client, id: id);
            if (token != null)
            {
                lock (this)
                {
                    this.racks.UpdateModule(token, rackId, id, this.itemsCount);
                }
            }
        }

        public async Task UpdateParameter(AwaitableClient client, int rackId, int moduleId, int id)
        {
            var token = await UpdateObject(client: client, id: id);
            if (token != null)
            {
                lock (this)
                {
                    this.racks.UpdateParameter(token, rackId, moduleId, id, this.itemsCount);
                }
            }
        }

        public async Task UpdatePage(AwaitableClient client, int rackId, int moduleId, int id)
        {
            var token = await UpdateObject(client: client, id: id);
            if (token != null)
            {
                lock (this)
                {
                    this.racks.UpdatePage(token, rackId, moduleId, id, this.itemsCount);
                }
                // Of the update methods, only this one raises UpdateFinished, and only once at
                // least one page exists.
                if (CountPages() > 0)
                {
                    UpdateFinished?.Invoke();
                }
            }
        }

        /// <summary>
        /// Re-fetches the changed object according to its type. Any other type only triggers the
        /// delayed PageChanged.
        /// </summary>
        public async void ControlObjectChanged(object sender, ControlObjectChangedArgs e)
        {
            var client = this.activity?.BellaVel();
            if (client == null)
            {
                return;
            }

            var type = Utils.getObjectType(e.ObjectId);
            switch (type)
            {
                case ObjectType.RACK:
                    {
                        // A rack is fetched by e.RackId; the other types are fetched by
                        // e.ObjectId.
                        await UpdateRack(client, e.RackId);
                        break;
                    }
                case ObjectType.MODULE:
                    {
                        await UpdateModule(client, e.RackId, e.ObjectId);
                        break;
                    }
                case ObjectType.PARAMETER:
                    {
                        await UpdateParameter(client, e.RackId, e.ModuleId, e.ObjectId);
                        break;
                    }
                case ObjectType.PAGE:
                    {
                        await UpdatePage(client, e.RackId, e.ModuleId, e.ObjectId);
                        break;
                    }
                default:
                    break;
            }

            SendPageChangedEvent();
        }

        private async void NewControlObjectCreated(object sender, NewControlObjectArgs e)
        {
            var client = this.activity?.BellaVel();
            if (client == null)
            {
                return;
            }

            // The lookup takes the lock that guards updates made on other threads.
            Node node;
            lock (this)
            {
                node = this.racks.FindObjectById(e.ObjectId);
            }
            // An object already in the tree is not fetched again. Rack ids never match in
            // FindObjectById, so racks are always fetched.
            if (node != null)
            {
                // already exists, ignore
                return;
            }

            var type = Utils.getObjectType(e.ObjectId);
            switch (type)
            {
                case ObjectType.RACK:
                    {
                        await UpdateRack(client, e.RackId);
                        break;
                    }
                case ObjectType.MODULE:
                    {
                        await UpdateModule(client, e.RackId, e.ObjectId);
                        break;
                    }
                case ObjectType.PARAMETER:
                    {
                        await UpdateParameter(client, e.RackId, e.ModuleId, e.ObjectId);
                        break;
                    }
                case ObjectType.PAGE:
                    {
                        await UpdatePage(client, e.RackId, e.ModuleId, e.ObjectId);
                        break;
                    }
                default:
                    break;
            }

            SendPageChangedEvent();
        }

        private void ControlObjectDeleted(object sender, ControlObjectDeletedArgs e)
        {
            lock (this)
            {
                this.racks.DeleteObject(e.ObjectId);
            }
            SendPageChangedEvent();
        }

        private void ControlValueChanged(object sender, ControlValueChangedArgs e)
        {
            lock (this)
            {
                var parameter = this.racks.GetParameterById(moduleId: e.ModuleId, parameterId: e.ParameterId);
                if (parameter != null)
                {
                    // The invariant culture reads '.' as the decimal point whatever the device
                    // locale, and text that is not a number makes float.Parse throw. The setter
                    // normalizes the number to the parameter's type before ValueChanged gets it.
                    parameter.value = float.Parse(e.Value, CultureInfo.InvariantCulture);
                    parameter.ValueChanged?.Invoke(parameter.value);
                }
            }
        }

        private void ValueChangedReceived(object sender, ValueChangedArgs e)
        {
            if (e.ValueId == (int)ValueId.VALUE_PARAMETER_MAPPING_ID_CHANGED)
            {
                // Any other argument carries the new mapping id as its value. This one carries the
                // id of a parameter whose CC mapping is cleared, and the mapping id goes back to
                // 0.
                if (e.Argument != (int)Argument.PARAMETER_MAPPING_PARAMETER_ID_ARG)
                {
                    this.ParameterMappingId = e.Value.GetInt();
                }
                else
                {
                    this.ParameterMappingId = 0;
                    var parameter = this.racks.GetParameterById(e.Value.GetInt());
                    if (parameter != null)
                    {
                        parameter.mappedCC = null;
                    }
                }
            }
        }
    }
}
