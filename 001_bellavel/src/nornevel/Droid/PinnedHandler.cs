using System;
using System.Runtime.InteropServices;

namespace nornevel.Droid
{
	/// <summary>
	/// Holds a delegate under a pinned GCHandle so it stays in place until this wrapper is
	/// finalized.
	/// </summary>
	class PinnedHandler<Delegate>
	{
		Delegate m_handler;
		GCHandle m_pin;

		public PinnedHandler(Delegate handler)
		{
			m_handler = handler;
			m_pin = GCHandle.Alloc(m_handler, GCHandleType.Pinned);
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
