/*
 * Event arguments for server replies: a generic response pairs a sequence id with a result code
 * and is the base that ValueResponseArgs extends, while the connect event carries platform,
 * version, hardware version and serial number strings.
 */
using System;

namespace nornevel {
	public class GenericResponseArgs : EventArgs {
		public GenericResponseArgs(int seqId, int result){
			SeqId  = seqId;
			Result = result;
		}

		public int SeqId { get; private set; }
		public int Result { get; private set; }


	}
	public class ConnectedArgs : EventArgs {
		public ConnectedArgs(string serverPlatform, string serverVersion, string hardwareVersion, string hardwareSerialNum) {
			ServerPlatform    = serverPlatform;
			ServerVersion     = serverVersion;
			HardwareVersion   = hardwareVersion;
			HardwareSerialNum = hardwareSerialNum;
		}

		public string ServerPlatform { get; private set; }
		public string ServerVersion { get; private set; }
		public string HardwareVersion { get; private set; }
		public string HardwareSerialNum { get; private set; }
	}
}
