/*
 * Carries a disconnect error code and helpers that cast raw integers to result, value and
 * object-type enums.
 */
namespace nornevel {
	public class DisconnectedArgs {
		public int Error { get; private set; }
		public DisconnectedArgs(int err) { Error = err; }
	}

	public static class Utils {
		public static bool toResult(out PbResult result, int v) {
			// Only zero or negative codes map to PbResult and return true; positive codes yield
			// ERR_UNKNOWN and false.
			if(v <= 0) {
				result = (PbResult)v; return true;
			} else {
				result = PbResult.ERR_UNKNOWN; return false;
			}
		}

		public static string valueToString(int value) {
			return ((ValueId)value).ToString();
		}

        public static ObjectType getObjectType(int objectId) {
            // The low two bits pick the type, so 6 (binary 110) gives 2.
            return (ObjectType)(objectId & 3);
        }
	}
}
