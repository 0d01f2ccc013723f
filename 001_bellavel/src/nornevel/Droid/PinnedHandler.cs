using System;
using System.Runtime.InteropServices;

namespace nornevel.Droid
{
	/// <summary>
	/// Holds a delegate under a GCHandle so it stays reachable until this wrapper is finalized
	/// (a delegate cannot be pinned; its native thunk does not move).
	/// </summary>
	class PinnedHandler<Delegate>
	{
		Delegate m_handler;
		GCHandle m_pin;

		public PinnedHandler(Delegate handler)
		{
			m_handler = handler;
			m_pin = GCHandle.Alloc(m_handler, GCHandleType.Normal);
		}

		public Delegate Handler
		{
			get
			{
				return m_handler;
			}
		}

		/// <summary>
		/// The pin is released only by the finalizer.
		/// </summary>
		~PinnedHandler()
		{
			m_pin.Free();
			m_handler = default(Delegate);
		}
	}
}
