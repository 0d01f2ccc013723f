/*
 * Builds a small tagged value hierarchy in which each subclass sets ValueType in its constructor
 * to integer, string or binary, while a plain Value stays INVALID. Callers read contents through
 * GetInt and GetString, which fall back to -1 and an empty string when the type does not match.
 * ValueResponseArgs wraps such a value with the id, argument and result of a reply, and
 * StdStreamDataArgs carries a stream type with its bytes.
 */
using System;

namespace nornevel {
	public class Value {
		public Value() {
			ValueType = Value.Type.INVALID;
		}

		public override string ToString() { return "UnknownValue"; }

		public enum Type {
			INVALID = 0,
			INTEGER = 1,
			STRING  = 2,
			BINARY  = 3
		}
		public Type ValueType {
			get; protected set;
		}

		/// <summary>
		/// The check uses the runtime type, not ValueType, and a stored -1 cannot be told apart
		/// from a mismatch.
		/// </summary>
		public int GetInt() { return (this is IntegerValue) ? ((IntegerValue)this).Int : -1; }
		public string GetString() { return (this is StringValue) ? ((StringValue)this).String : ""; }
	}
	public class StringValue : Value {
		public StringValue() {
			ValueType = Value.Type.STRING;
		}
		public StringValue(string val) : this() {
            String = val;
        }

        public override string ToString() { return String; }

        public string String {
			get; set;
		}
	}
	public class IntegerValue : Value {
		public IntegerValue() {
			ValueType = Value.Type.INTEGER;
		}
		public IntegerValue(int val) : this() {
            Int = val;
		}

		public override string ToString() { return Int.ToString(); }

        public int Int {
			get;
			set;
		}
	}

	public class BinaryValue : Value {
		public BinaryValue() {
			ValueType = Value.Type.BINARY;
		}
        public BinaryValue(byte[] val) : this() {
            Binary = val;
        }

		/// <summary>
		/// Byte arrays do not override ToString, so this prints the array's type name, not its
		/// bytes.
		/// </summary>
		public override string ToString() { return Binary.ToString(); }

        public byte[] Binary {
			get;
			set;
		}
	}
	public class ValueResponseArgs : GenericResponseArgs {
		public ValueResponseArgs(int seqId, int valueId, Value value, int arg, int result) :
			base(seqId, result) {
			ValueId = valueId;
			Value   = value;
			Argument = arg;
		}

        public override string ToString() {
            return String.Format("ValueId: {0}, val: {1}, result: {2}", Utils.valueToString(ValueId), Value, Result);
        }

        public int ValueId { get; private set; }
		public Value Value { get; private set; }
		public int Argument { get; private set; }
	}

    public class StdStreamDataArgs : EventArgs {
        public StdStreamDataArgs(StreamType type, byte[] data) {
            Type = type;
            Data = data;
        }
        public StreamType Type { get; private set; }
        public byte[] Data { get; private set; }
    }
}
