/*
 * Event arguments announcing that a value changed, with its id, the new Value and an extra
 * argument, and ToString names the id through Utils.valueToString.
 */
using System;

namespace nornevel {
    public class ValueChangedArgs : EventArgs  {
		public ValueChangedArgs(int valueId, Value value, int arg) {
			ValueId  = valueId;
			Value    = value;
			Argument = arg;
		}

        public override string ToString() {
            return String.Format("ValueId: {0}, val: {1}, arg: {2}", Utils.valueToString(ValueId), Value, Argument);
        }

        public int ValueId { get; private set; }
		public Value Value { get; private set; }
		public int Argument { get; private set; }
	}
}
