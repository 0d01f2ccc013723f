/*
 * Models a device as a name and address pair whose equality compares both strings, so two
 * instances with the same pair count as one.
 */
using System;

namespace nornevel {
	public class PbBtDevice : IEquatable<PbBtDevice> {

		public string Name { get; private set; }
		public string Address { get; private set; }

		public PbBtDevice(string name, string address) {
			Name = name;
			Address = address;
		}

		public override string ToString () {
			return Name;
		}

		public bool Equals(PbBtDevice other) {
			// A null other gives false, and a null field matches only another null.
			return other != null && Name == other.Name && Address == other.Address;
		}

		// Equal devices hash alike, so a HashSet keeps one of them.
		public override int GetHashCode() {
			return (Name ?? "").GetHashCode() ^ (Address ?? "").GetHashCode();
		}
	}
}
