/*
 * Event argument types for control objects: one reports a new object with its rack and module ids,
 * one a parameter value change, and one a deletion by object id. Each is read-only once built,
 * through private setters.
 */
using System;

namespace nornevel {
    public class NewControlObjectArgs : EventArgs {
        public NewControlObjectArgs(int objectId, int rackId, int moduleId) {
            ObjectId = objectId;
            RackId = rackId;
            ModuleId = moduleId;
        }

        public int ObjectId { get; private set; }
        public int RackId { get; private set; }
        public int ModuleId { get; private set; }
    }

    public class ControlValueChangedArgs : EventArgs {
        public ControlValueChangedArgs(int paramId, int rackId, int moduleId, string value) {
            ParameterId = paramId;
            RackId = rackId;
            ModuleId = moduleId;
            Value = value;
        }

        public override string ToString() {
            // The output order is rack, module, parameter, unlike the constructor's
            // parameter-first order, so rack 1, module 2, parameter 5 and value "on" give "Param 1
            // 2 5: on".
            return String.Format("Param {0} {1} {2}: {3}", RackId, ModuleId, ParameterId, Value);
        }

        public int ParameterId { get; private set; }
        public int RackId { get; private set; }
        public int ModuleId { get; private set; }
        public string Value { get; private set; }
    }

	public class ControlObjectDeletedArgs : EventArgs {
		public ControlObjectDeletedArgs(int objectId) {
			this.ObjectId = objectId;
		}

		public int ObjectId { get; private set; }
	}

}
