/*
 * Wraps another IClient and turns its send-and-wait-for-reply pattern into tasks. Each inner
 * request returns a sequence id, and the async methods store a TaskCompletionSource under that id;
 * the response handlers look it up, remove it and complete it. Streamed data for file downloads
 * and extended value reads is collected by a nested Transfer keyed by the starting request's id,
 * and finishes when the stream ends or fails. Every inner event is re-raised from this object, and
 * on disconnect all pending tasks are failed before Disconnected is raised. A sequence id of 0
 * means nothing was sent, and the task completes at once with GenericResponseArgs(0, -1).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;

using nornevel;


namespace nornevel {


	/// <summary>
	/// Exposes both the plain members, which forward to the wrapped client and return its sequence
	/// id, and the task-based ones. A reply to a plain call still raises the matching event but
	/// completes no task, because no entry was registered for its id.
	/// </summary>
	public class AwaitableClient : IClient {

		/// <summary>
		/// Set once in the constructor; every request goes through it and all of its events feed
		/// this wrapper.
		/// </summary>
		IClient m_client;

		/// <summary>
		/// Pending request tasks keyed by the inner client's sequence id. Senders hold this lock
		/// while sending and registering, and handlers take it to look up a reply, so a reply
		/// cannot be matched before its entry exists. Each entry is removed by its reply, by the
		/// connect timeout or by a disconnect.
		/// </summary>
		volatile Dictionary<int, TaskCompletionSource<EventArgs>> m_completions = new Dictionary<int, TaskCompletionSource<EventArgs>>();
		/// <summary>
		/// Streams in progress keyed by the sequence id of the request that started them. Where
		/// both locks are held, m_completions is taken first and this one inside it.
		/// </summary>
		volatile Dictionary<int, Transfer> m_transferCompletions = new Dictionary<int, Transfer>();

		/// <summary>
		/// Subscribes to all thirteen inner events; nothing in this class unsubscribes them.
		/// </summary>
		public AwaitableClient(IClient client) {
			m_client = client;
			m_client.GenericResponseReceived += onClientGenericResponseReceived;
			m_client.ValueResponseReceived += onClientValueResponseReceived;
			m_client.StdStreamDataReceived += onStdStreamDataReceived;
			m_client.Connected += onConnected;
			m_client.Disconnected += onDisconnected;
			m_client.ValueChangedReceived += onValueChangedReceived;
			m_client.FileInformationReceived += onFileInformationReceived;
			m_client.StreamDataReceived += onStreamDataReceived;
			m_client.ItemDeleted += onItemDeleted;
			m_client.NewControlObjectCreated += onNewControlObjectCreated;
			m_client.ControlObjectChanged += onControlObjectChanged;
			m_client.ControlValueChanged += onControlValueChanged;
			m_client.ControlObjectDeleted += onControlObjectDeleted;
		}

		void onControlObjectDeleted(object sender, ControlObjectDeletedArgs e) {
			ControlObjectDeleted?.Invoke(sender, e);
			// The rack event follows the general one and carries the same args, so a listener on
			// both sees a rack deletion twice.
			if(Utils.getObjectType(e.ObjectId) == ObjectType.RACK) {
				ControlRackDeleted?.Invoke(sender, e);
			}
		}

		void onControlValueChanged(object sender, ControlValueChangedArgs e) {
			ControlValueChanged?.Invoke(sender, e);
		}

		void onControlObjectChanged(object sender, ControlObjectChangedArgs e) {
			ControlObjectChanged?.Invoke(sender, e);
		}

		void onNewControlObjectCreated(object sender, NewControlObjectArgs e) {
			NewControlObjectCreated?.Invoke(sender, e);
		}

		void onItemDeleted(object sender, ItemDeletedArgs e) {
			ItemDeleted?.Invoke(sender, e);
		}

		void onStreamDataReceived(object sender, StreamDataArgs e) {
			// Listeners see each chunk before it is handed to the matching transfer, if there is
			// one.
			StreamDataReceived?.Invoke(sender, e);

			Transfer transfer = null;
			bool toErase = false;
			lock (m_transferCompletions) {
				if(m_transferCompletions.TryGetValue(e.SeqId, out transfer)) {
					// True means the stream ended (empty chunk) or failed, so the entry is removed
					// and completed only once.
					if(transfer.handleIncomingData(e)) {
						// transfer completed
						m_transferCompletions.Remove(e.SeqId);
						toErase = true;
					}
				}
			}

			if(toErase) {
				// Completed outside the lock so a continuation that runs synchronously does not
				// hold up other stream handling; 0 means a clean end and -1 a failed stream.
				transfer.TaskCompletionSource.SetResult(transfer.HadError ? -1 : 0);
			}
		}

		void onFileInformationReceived(object sender, FileInformationResponseArgs e) {
			FileInformationReceived?.Invoke(sender, e);
			TaskCompletionSource<EventArgs> completion = null;
			lock (m_completions) {
				// A reply with no pending entry only raises the event.
				if(m_completions.TryGetValue(e.SeqId, out completion)) {
					m_completions.Remove(e.SeqId);
				}
			}
			if(completion != null) {
				completion.SetResult(e);
			}
		}

		void onValueChangedReceived(object sender, ValueChangedArgs e) {
			PbLog.debug($"AW::onValueChangedReceived({sender}, {e})");
			ValueChangedReceived?.Invoke(sender, e);
		}

		void onDisconnected(object sender, EventArgs e) {
			PbLog.debug($"AW::onDisconnected({sender}, {e})");
			// Every pending transfer and request is failed before Disconnected is raised, so no
			// awaiting caller is left hanging.
			// They are taken out under the locks and failed outside them, since a continuation may
			// run synchronously here and send another request.
			List<Transfer> transfers;
			lock (m_transferCompletions) {
				transfers = new List<Transfer>(m_transferCompletions.Values);
				m_transferCompletions.Clear();
			}
			foreach (var transfer in transfers) {
				transfer.TaskCompletionSource.SetResult(-1);
			}
			List<TaskCompletionSource<EventArgs>> completions;
			lock(m_completions) {
				completions = new List<TaskCompletionSource<EventArgs>>(m_completions.Values);
				m_completions.Clear();
			}
			foreach (var completion in completions) {
				// Pending requests get the same failure shape as an unsent request, seq id 0 and
				// result -1; pending transfers get -1.
				completion.SetResult(new GenericResponseArgs(0, -1));
			}
			Disconnected?.Invoke(sender, e);
		}

		void onConnected(object sender, ConnectedArgs e) {
			Connected?.Invoke(sender, e);
		}

		void onStdStreamDataReceived(object sender, StdStreamDataArgs e) {
			StdStreamDataReceived?.Invoke(sender, e);
		}

		void onClientValueResponseReceived(object sender, ValueResponseArgs e) {
			ValueResponseReceived?.Invoke(sender, e);
			PbLog.debug($"onClientValueResponseReceived({sender}, {e})");
			TaskCompletionSource<EventArgs> completion = null;
			lock(m_completions) {
				if (m_completions.TryGetValue(e.SeqId, out completion)) {
					m_completions.Remove(e.SeqId);
				}
			}
			PbLog.debug($"onClientValueResponseReceived: done");
			if (completion != null) {
				completion.SetResult(e);
			}
		}
		void onClientGenericResponseReceived(object sender, GenericResponseArgs e) {
			GenericResponseReceived?.Invoke(sender, e);
			PbLog.debug($"onClientGenericResponseReceived({sender}, {e})");
			TaskCompletionSource<EventArgs> completion = null;
			lock (m_completions) {
				// Value and generic replies complete the same table, so an awaiting caller gets
				// whichever kind the device sent and has to check its type.
				if (m_completions.TryGetValue(e.SeqId, out completion)) {
					m_completions.Remove(e.SeqId);
				}
			}
			PbLog.debug($"onClientGenericResponseReceived: done");
			if (completion != null) {
				completion.SetResult(e);
			}
		}

		public event EventHandler<ConnectedArgs> Connected;

		public event EventHandler Disconnected;

		public event EventHandler<GenericResponseArgs> GenericResponseReceived;

		public event EventHandler<ValueResponseArgs> ValueResponseReceived;

		public event EventHandler<StdStreamDataArgs> StdStreamDataReceived;

		public event EventHandler<ValueChangedArgs> ValueChangedReceived;

		public event EventHandler<FileInformationResponseArgs> FileInformationReceived;

		public event EventHandler<StreamDataArgs> StreamDataReceived;

		public event EventHandler<ItemDeletedArgs> ItemDeleted;

		public event EventHandler<NewControlObjectArgs> NewControlObjectCreated;

		public event EventHandler<ControlObjectChangedArgs> ControlObjectChanged;

		public event EventHandler<ControlValueChangedArgs> ControlValueChanged;

		public event EventHandler<ControlObjectDeletedArgs> ControlObjectDeleted;

		public event EventHandler<ControlObjectDeletedArgs> ControlRackDeleted;

		/// <summary>
		/// Sends a connect request and yields whichever comes first: the reply, or a 5-second timer
		/// that removes the pending entry and yields result -1. A reply arriving after the timer
		/// finds no entry and only raises GenericResponseReceived.
		/// </summary>
		protected Task<EventArgs> connectAsyncGeneric(IPbBtConnection connection) {
			PbLog.debug($"AC::connectAsyncGeneric() called");
			int seqId = 0;
			TaskCompletionSource<EventArgs> tcs = new TaskCompletionSource<EventArgs>();
			lock (m_completions) {
				seqId = m_client.connect(connection);
				if (seqId != 0) {
					m_completions[seqId] = tcs;
				}
				else {
					tcs.SetResult(new GenericResponseArgs(0, -1));
				}
			}
			PbLog.debug($"AC::connectAsyncGeneric() done");
			Task<EventArgs> timeoutTask = Task.Delay(5000).ContinueWith<EventArgs>(_ => {
				lock (m_completions) {
					m_completions.Remove(seqId);
				}
				return new GenericResponseArgs(seqId, -1);
			}, TaskContinuationOptions.ExecuteSynchronously);

			// WhenAny returns the winning task, and Unwrap turns it into its EventArgs. When the
			// send returned 0, the first task is already complete and wins straight away.
			return Task.WhenAny(tcs.Task, timeoutTask).Unwrap();
		}

		/// <summary>
		/// No timeout: the task waits for a reply or a disconnect, or completes at once with a
		/// failure when the send returned 0.
		/// </summary>
		public Task<EventArgs> setValueAsync(int valueId, int arg, Value value) {
			PbLog.debug($"AC::setValueAsync() called");
			TaskCompletionSource<EventArgs> tcs = new TaskCompletionSource<EventArgs>();
			lock (m_completions) {
				int seqId = m_client.setValue(valueId, arg, value);
				if (seqId != 0) {
					m_completions[seqId] = tcs;
				}
				else {
					tcs.SetResult(new GenericResponseArgs(0, -1));
				}
			}
			PbLog.debug($"AC::setValueAsync() done");
			return tcs.Task;
		}

		/// <summary>
		/// Same pattern as setValueAsync, and it completes with whatever reply args arrive for the
		/// id.
		/// </summary>
		public Task<EventArgs> getValueAsync(int valueId, int arg) {
			PbLog.debug($"AC::getValueAsync() called");
			TaskCompletionSource<EventArgs> tcs = new TaskCompletionSource<EventArgs>();
			lock (m_completions) {
				int seqId = m_client.getValue(valueId, arg);
				if (seqId != 0) {
					m_completions[seqId] = tcs;
				}
				else {
					tcs.SetResult(new GenericResponseArgs(0, -1));
				}
			}
			PbLog.debug($"AC::getValueAsync() done");
			return tcs.Task;
		}

		public void disconnect() {
			m_client.disconnect();
		}

		public bool isConnected() {
			return m_client.isConnected();
		}

		public bool isDisconnected() {
			return m_client.isDisconnected();
		}

		public int setValue(int valueId, int arg, Value value) {
			return m_client.setValue(valueId, arg, value);
		}

		public int getValue(int valueId, int arg) {
			return m_client.getValue(valueId, arg);
		}

		public int startItem(int categoryId, int itemId) {
			return m_client.startItem(categoryId, itemId);
		}

		/// <summary>
		/// Runs the connect on a thread-pool thread. Only a GenericResponseArgs is mapped through
		/// Utils.toResult; any other reply leaves ERR_UNKNOWN. The connection is closed on every
		/// non-success result, including the timeout.
		/// </summary>
		public async Task<PbResult> connectAsync(IPbBtConnection connection) {
			PbLog.debug($"CQ::connectAsync() called");
			EventArgs response = await Task.Run(async () => await connectAsyncGeneric(connection));
			PbLog.debug($"CQ::connectAsync() done");
			PbResult result = PbResult.ERR_UNKNOWN;
			if (response is GenericResponseArgs) {
				Utils.toResult(out result, (response as GenericResponseArgs).Result);
			}
			if (result != PbResult.SUCCESS) {
				connection.close();
			}
			return result;
		}

		/// <summary>
		/// A failed or empty-stream read gives the text "[]"; otherwise the streamed bytes are
		/// decoded as UTF-8.
		/// </summary>
		public async Task<string> getCategoriesAsync() {
			PbLog.debug($"CQ::getCategoriesAsync() called");
			var data = await getValueExAsync(ValueId.VALUE_CATEGORIES,new Value());
			if(data == null) {
				return "[]";
			}
			return Encoding.UTF8.GetString(data, 0, data.Length);
		}

		public async Task<string> getItemsAsync(int categoryId) {
			PbLog.debug($"CQ::getItemsAsync({categoryId}) called");
			var data = await getValueExAsync(ValueId.VALUE_ITEMS, new IntegerValue(categoryId));
			if (data == null) {
				return "[]";
			}
			return Encoding.UTF8.GetString(data, 0, data.Length);
		}

		/// <summary>
		/// Two steps in order: write VALUE_CURRENT_CATEGORY, then, only if that succeeded, read
		/// VALUE_ITEM for the patch id. Either failure gives null.
		/// </summary>
		public async Task<string> getItemDetailsAsync(int categoryId, int patchId) {
			PbLog.debug($"CQ::getItemDetails() called");
			EventArgs response = await setValueAsync((int)ValueId.VALUE_CURRENT_CATEGORY, 0, new IntegerValue(categoryId));
			int result = -1;
			if (response is GenericResponseArgs) {
				result = (response as GenericResponseArgs).Result;
			}
			if (result != (int)PbResult.SUCCESS) {
				return null;
			}
			var data = await getValueExAsync(ValueId.VALUE_ITEM, new IntegerValue(patchId));
			if (data == null) {
				return null;
			}
			return Encoding.UTF8.GetString(data, 0, data.Length);
		}

		/// <summary>
		/// Unlike the list reads, a failure here gives null.
		/// </summary>
		public async Task<string> getActiveItem() {
			PbLog.debug($"CQ::getActiveItem() called");
			var data = await getValueExAsync(ValueId.VALUE_ACTIVE_ITEM, new Value());
			if (data == null) {
				return null;
			}
			return Encoding.UTF8.GetString(data, 0, data.Length);
		}

		/// <summary>
		/// Three phases: ask for file information, start a download into a buffer of the announced
		/// size, then wait for the stream to fill it. Example: a file of 2000 bytes with
		/// maxAcceptedSize 1024 leaves size 0, so no download is sent, the start task fails and
		/// null is returned.
		/// </summary>
		public async Task<byte[]> downloadFileAsync(string path, int maxAcceptedSize) {
			var taskCompletionSource = new TaskCompletionSource<EventArgs>();
			lock (m_completions) {
				int seqID = getFileInformation(path);
				if(seqID != 0) {
					m_completions[seqID] = taskCompletionSource;
				}
				else {
					taskCompletionSource.SetResult(new GenericResponseArgs(0, -1));
				}
			}
			// No timeout; this waits for the information reply or a disconnect.
			var response = await taskCompletionSource.Task;
			int size = 0;
			if(response is FileInformationResponseArgs) {
				var fileResponse = (FileInformationResponseArgs)response;
				// A failure reply, or any other reply type, also leaves size at 0.
				if(maxAcceptedSize >= fileResponse.Size) {
					size = fileResponse.Size;
				}
			}

			taskCompletionSource = new TaskCompletionSource<EventArgs>();
			TaskCompletionSource<int> transferCompletion = new TaskCompletionSource<int>();
			int startSeqId = 0;
			Transfer transfer;
			// The start reply's entry is added under the same lock as the send, so that reply
			// cannot be matched before it is registered.
			lock(m_completions) {
				startSeqId = size > 0 ? startFileDownload(path, 0) : 0;
				if (startSeqId != 0) {
					m_completions[startSeqId] = taskCompletionSource;
				}
				else {
					taskCompletionSource.SetResult(new GenericResponseArgs(0, -1));
				}
				// The buffer is fixed at the announced size; a chunk that would write past it
				// marks the transfer failed.
				transfer = new Transfer(startSeqId, new byte[size], transferCompletion);
				lock(m_transferCompletions) {
					m_transferCompletions[startSeqId] = transfer;
				}
			}

			EventArgs startResponse = await taskCompletionSource.Task;
			if(startResponse is GenericResponseArgs) {
				var fileStart = (startResponse as GenericResponseArgs);
				// A reply for a different sequence id counts as a failure, just like a non-success
				// result.
				if(fileStart.Result != (int)PbResult.SUCCESS || fileStart.SeqId != startSeqId) {
					return null;
				}
			}
			else {
				return null;
			}
			// 0 means the stream ended cleanly; -1 comes from an overflowing stream or a
			// disconnect.
			int transferResult = await transferCompletion.Task;
			if (transferResult == 0) {
				return transfer.Data;
			}
			return null;
		}

		/// <summary>
		/// Works like the download but with a single request: its id keys both the reply entry and
		/// the transfer. The null buffer makes Transfer size its storage from the TotalSize of the
		/// first chunk.
		/// </summary>
		public async Task<byte[]> getValueExAsync(ValueId valueId, Value arg) {
			TaskCompletionSource<EventArgs> taskCompletionSource = new TaskCompletionSource<EventArgs>();
			TaskCompletionSource<int> transferCompletion = new TaskCompletionSource<int>();
			int getValueExSeqId = 0;
			Transfer transfer;

			lock (m_completions) {
				getValueExSeqId = getValueEx(valueId, arg);
				if(getValueExSeqId != 0) {
					m_completions[getValueExSeqId] = taskCompletionSource;
				}
				else {
					taskCompletionSource.SetResult(new GenericResponseArgs(0, -1));
				}
				transfer = new Transfer(getValueExSeqId, null, transferCompletion);
				lock (m_transferCompletions) {
					m_transferCompletions[getValueExSeqId] = transfer;
				}
			}

			// The reply must report success and carry this request's id before the stream result
			// is awaited.
			EventArgs ret = await taskCompletionSource.Task;
			if (ret is GenericResponseArgs) {
				var res = ret as GenericResponseArgs;
				if(res.Result != (int)PbResult.SUCCESS || res.SeqId != getValueExSeqId) {
					return null;
				}
			}
			else {
				return null;
			}
			int transferResult = await transferCompletion.Task;
			if(transferResult == 0) {
				return transfer.Data;
			}
			return null;
		}

		public int connect(IPbBtConnection connection) {
			return m_client.connect(connection);
		}
		public void setValueRequestHandler(OnStringValueRequested handler) {
			m_client.setValueRequestHandler(handler);
		}

		public int getFileInformation(string path) {
			return m_client.getFileInformation(path);
		}

		public int startFileDownload(string path, int startOffset) {
			return m_client.startFileDownload(path, startOffset);
		}

		public int getValueEx(ValueId valueId, Value arg) {
			return m_client.getValueEx(valueId, arg);
		}

		public int stopActiveItem() {
			return m_client.stopActiveItem();
		}

		public int execSystemAction(SystemAction action, Value arg) {
			return m_client.execSystemAction(action, arg);
		}

		/// <summary>
		/// Returns the reply args unchanged; the caller reads the result from them.
		/// </summary>
		public Task<EventArgs> execSystemActionAsync(SystemAction action, Value arg) {
			PbLog.debug($"AC::execSystemActionAsync() called");
			TaskCompletionSource<EventArgs> tcs = new TaskCompletionSource<EventArgs>();
			lock (m_completions) {
				int seqId = m_client.execSystemAction(action, arg);
				if (seqId != 0) {
					m_completions[seqId] = tcs;
				}
				else {
					tcs.SetResult(new GenericResponseArgs(0, -1));
				}
			}
			PbLog.debug($"AC::execSystemActionAsync() done");
			return tcs.Task;
		}

		/// <summary>
		/// Yields the Result of a GenericResponseArgs, or -1 for any other reply type. An unsent
		/// request also yields -1 through its failure args.
		/// </summary>
		public async Task<int> startItemAsync(int categoryId, int itemId) {
			TaskCompletionSource<EventArgs> taskCompletionSource = new TaskCompletionSource<EventArgs>();
			lock (m_completions) {
				int seqId = m_client.startItem(categoryId, itemId);
				if (seqId != 0) {
					m_completions[seqId] = taskCompletionSource;
				}
				else {
					taskCompletionSource.SetResult(new GenericResponseArgs(0, -1));
				}
			}
			var result = await taskCompletionSource.Task;
			int ret = -1;
			if (result is GenericResponseArgs) {
				ret = (result as GenericResponseArgs).Result;
			}
			return ret;
		}

		public async Task<int> deleteItemAsync(int categoryId, int itemId) {
			TaskCompletionSource<EventArgs> taskCompletionSource = new TaskCompletionSource<EventArgs>();
			lock (m_completions) {
				int seqId = m_client.deleteItem(categoryId, itemId);
				if (seqId != 0) {
					m_completions[seqId] = taskCompletionSource;
				}
				else {
					taskCompletionSource.SetResult(new GenericResponseArgs(0, -1));
				}
			}
			var result = await taskCompletionSource.Task;
			int ret = -1;
			if (result is GenericResponseArgs) {
				ret = (result as GenericResponseArgs).Result;
			}
			return ret;
		}

		public int deleteItem(int categoryId, int itemId) {
			return m_client.deleteItem(categoryId, itemId);
		}

		/// <summary>
		/// The float is formatted with the invariant culture, so 0.5 is sent as "0.5" in any
		/// locale. ControlValueChanged is raised locally before the send and regardless of its
		/// outcome; rackId and moduleId go only into that local event.
		/// </summary>
		public int setControlValue(int paramId, int rackId, int moduleId, float value) {
			string v = value.ToString(CultureInfo.InvariantCulture);
			ControlValueChanged?.Invoke(m_client, new ControlValueChangedArgs(paramId, rackId, moduleId, v));
			return m_client.setValue((int)ValueId.VALUE_PARAMETER_VALUE, paramId, new StringValue(v));
		}

		public async Task<PbResult> setControlValueAsync(int paramId, int rackId, int moduleId, float value) {
			TaskCompletionSource<EventArgs> taskCompletionSource = new TaskCompletionSource<EventArgs>();
			lock (m_completions) {
				// The local ControlValueChanged handlers run here while m_completions is held.
				int seqId = setControlValue(paramId, rackId, moduleId, value);
				if (seqId != 0) {
					m_completions[seqId] = taskCompletionSource;
				}
				else {
					taskCompletionSource.SetResult(new GenericResponseArgs(0, -1));
				}
			}
			var result = await taskCompletionSource.Task;
			int ret = -1;
			if (result is GenericResponseArgs) {
				ret = (result as GenericResponseArgs).Result;
			}
			// -1 from a non-generic reply is cast to PbResult unchanged.
			return (PbResult)ret;
		}

		/// <summary>
		/// Runs req inside the lock so the id it returns is registered before its reply can be
		/// handled. req must not wait for a reply itself, since the handlers need this lock.
		/// </summary>
		private async Task<PbResult> genericRequestAsync(Func<int> req) {
			TaskCompletionSource<EventArgs> taskCompletionSource = new TaskCompletionSource<EventArgs>();
			lock (m_completions) {
				int seqId = req();
				if (seqId != 0) {
					m_completions[seqId] = taskCompletionSource;
				}
				else {
					taskCompletionSource.SetResult(new GenericResponseArgs(0, -1));
				}
			}
			var result = await taskCompletionSource.Task;
			int ret = -1;
			if (result is GenericResponseArgs) {
				ret = (result as GenericResponseArgs).Result;
			}
			return (PbResult)ret;
		}

		/// <summary>
		/// Enabling sends paramId and disabling sends 0, both with arg 0. ValueChangedReceived is
		/// raised locally first with the same value id, value and arg.
		/// </summary>
		public int setControlMappingEnabled(int paramId, bool enable) {
			int valueId = (int)ValueId.VALUE_SET_CURRENT_PARAM_ACTIVITY;
			IntegerValue val = new IntegerValue(enable ? paramId : 0);
			ValueChangedReceived?.Invoke(m_client, new ValueChangedArgs(valueId, val, 0));
			return m_client.setValue(valueId, 0, val);
		}

		public Task<PbResult> setControlMappingEnabledAsync(int paramId, bool enable) {
			return genericRequestAsync(() => {
				return setControlMappingEnabled(paramId, enable);
			});
		}

		/// <summary>
		/// Uses the same value id with arg 1 and always sends the param id. Example: paramId 7
		/// sends setValue(id, 1, 7), while disabling 7 sends setValue(id, 0, 0).
		/// </summary>
		public int clearControlMapping(int paramId) {
			int valueId = (int)ValueId.VALUE_SET_CURRENT_PARAM_ACTIVITY;
			IntegerValue val = new IntegerValue(paramId);
			ValueChangedReceived?.Invoke(m_client, new ValueChangedArgs(valueId, val, 1));
			return m_client.setValue((int)ValueId.VALUE_SET_CURRENT_PARAM_ACTIVITY, 1, new IntegerValue(paramId));
		}

		public Task<PbResult> clearControlMappingAsync(int paramId) {
			return genericRequestAsync(() => {
				return clearControlMapping(paramId);
			});
		}

		/// <summary>
		/// The note goes in the arg slot and the velocity is the value.
		/// </summary>
		public int playMidiNote(int note, int velocity) {
			int valueId = (int)ValueId.VALUE_SEND_NOTE;
			IntegerValue val = new IntegerValue(velocity);
			return m_client.setValue(valueId, note, val);
		}

		public Task<PbResult> playMidiNoteAsync(int note, int velocity) {
			return genericRequestAsync(() => {
				return playMidiNote(note, velocity);
			});
		}

		/// <summary>
		/// Load and save share one value id and differ only in the PresetAction placed in the arg
		/// slot.
		/// </summary>
		public int loadPreset(string presetName) {
			int valueId = (int)ValueId.VALUE_LOAD_SAVE_PRESET;
			return m_client.setValue(valueId, (int)PresetAction.LOAD, new StringValue(presetName));
		}

		public Task<PbResult> loadPresetAsync(string presetName) {
			return genericRequestAsync(() => {
				return loadPreset(presetName);
			});
		}

		public int savePreset(string presetName) {
			int valueId = (int)ValueId.VALUE_LOAD_SAVE_PRESET;
			return m_client.setValue(valueId, (int)PresetAction.SAVE, new StringValue(presetName));
		}

		public Task<PbResult> savePresetAsync(string presetName) {
			return genericRequestAsync(() => {
				return savePreset(presetName);
			});
		}

		/// <summary>
		/// Collects the chunks of one stream, either into a fixed buffer given up front or, when
		/// none is given, into storage that grows toward the size announced by the first chunk. It
		/// has no locking of its own; onStreamDataReceived feeds it while holding
		/// m_transferCompletions.
		/// </summary>
		class Transfer {
			int m_seqId;
			public Transfer(int seqId, byte[] buffer, TaskCompletionSource<int> tcs) {
				m_seqId = seqId;
				m_buffer = buffer;
				m_currentOffset = 0;
				m_tcs = tcs;
				m_error = false;
			}

			/// <summary>
			/// Growable storage is trimmed to the bytes received; for example, 300 bytes in a
			/// 512-byte array gives a 300-byte array. A fixed buffer is returned at full length
			/// even if fewer bytes arrived.
			/// </summary>
			public byte[] Data {
				get {
					if(m_growable && m_buffer != null && m_buffer.Length != m_currentOffset) {
						Array.Resize(ref m_buffer, m_currentOffset);
					}
					return m_buffer;
				}
			}
			/// <summary>
			/// Returns true when the transfer is finished: an empty chunk ends it normally, while a
			/// negative TotalSize or data past the limit ends it with an error. False means more
			/// chunks are expected.
			/// </summary>
			public bool handleIncomingData(StreamDataArgs args) {
				if (args.Data.Length == 0) {
					return true;
				}
				if(m_buffer == null) {
					// value request: storage grows with the received data up to the announced size
					if(args.TotalSize < 0) {
						m_error = true;
						return true;
					}
					m_announcedSize = args.TotalSize;
					m_buffer = new byte[0];
					m_growable = true;
				}
				// Summed as long so the limit check is made before any int overflow.
				long required = (long)m_currentOffset + args.Data.Length;
				if(required > (m_growable ? m_announcedSize : m_buffer.Length)) {
					m_error = true;
					return true;
				}
				if(m_growable && required > m_buffer.Length) {
					// Capacity doubles, or grows to what is required if that is larger, and never
					// exceeds the announced size. Example: announced 1000, capacity 300, required
					// 350 gives min(max(600, 350), 1000) = 600; for the first chunk, capacity 0
					// and required 100 give 100.
					long newSize = Math.Min(Math.Max((long)m_buffer.Length * 2, required), m_announcedSize);
					Array.Resize(ref m_buffer, (int)newSize);
				}
				Array.Copy(args.Data, 0, m_buffer, m_currentOffset, args.Data.Length);
				m_currentOffset += args.Data.Length;
				return false;
			}

			public bool HadError { get { return m_error; } }

			byte[] m_buffer;
			int m_currentOffset;
			/// <summary>
			/// Meaningful only when m_growable; taken from the first non-empty chunk, and later
			/// TotalSize values are not read.
			/// </summary>
			long m_announcedSize;
			bool m_growable;
			TaskCompletionSource<int> m_tcs;
			public TaskCompletionSource<int> TaskCompletionSource { get { return m_tcs; } }
			/// <summary>
			/// Set on a negative announced size or an overflow; read through HadError to choose -1.
			/// </summary>
			bool m_error;
		}
	}
}
