/*
 * Turns COM connection-point callbacks into .NET delegate calls. Each event provider wraps an
 * object that implements IConnectionPointContainer, looks up its connection point lazily, and for
 * every handler added creates a fresh sink helper, advises it and keeps it in a list together with
 * the cookie that Advise returned. When COM raises an event, each advised sink forwards it only to
 * the one delegate it was given, so every handler receives exactly the calls for its own event
 * kind. Removing a handler unadvises its sink, and removing the last sink releases the connection
 * point so that the next add starts over.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Collections;
using System.Threading;
#pragma warning disable CS0108, CS0114, CS1591

namespace Microsoft.VirtualServer.Interop
{
	/// <summary>
	/// COM callback object for one drive-event connection: the provider sets at most one of the two
	/// delegate fields, and the callback for the unset kind does nothing.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class IVMDVDDriveEvents_SinkHelper : IVMDVDDriveEvents
	{
		/// <summary>
		/// Set by add_OnMediaInsert; stays null on sinks created for eject handlers, which is what
		/// lets remove_OnMediaInsert tell the sinks apart.
		/// </summary>
		public IVMDVDDriveEvents_OnMediaInsertEventHandler m_OnMediaInsertDelegate;
		public IVMDVDDriveEvents_OnMediaEjectEventHandler m_OnMediaEjectDelegate;
		/// <summary>
		/// Advise cookie that remove_ later passes to Unadvise to detach this exact sink; it is 0
		/// until Advise returns.
		/// </summary>
		public int m_dwCookie;

		/// <summary>
		/// Called by COM on every advised sink, so the null check filters out sinks that were
		/// registered for the other event.
		/// </summary>
		public void OnMediaInsert(string bstrIsoFileName)
		{
			if (m_OnMediaInsertDelegate != null)
			{
				m_OnMediaInsertDelegate((string)bstrIsoFileName);
			}
		}

		public void OnMediaEject(string bstrIsoFileName)
		{
			if (m_OnMediaEjectDelegate != null)
			{
				m_OnMediaEjectDelegate((string)bstrIsoFileName);
			}
		}

		/// <summary>
		/// Internal, so instances come only from the event provider, which fills in the cookie and
		/// a delegate after Advise.
		/// </summary>
		internal IVMDVDDriveEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_OnMediaInsertDelegate = null;
			m_OnMediaEjectDelegate = null;
		}
	}

	/// <summary>
	/// Exposes the COM drive events as add_/remove_ pairs; it keeps one sink per added handler and
	/// holds the connection point only while at least one sink is advised.
	/// </summary>
	internal sealed class IVMDVDDriveEvents_EventProvider : IVMDVDDriveEvents_Event, IDisposable
	{
		/// <summary>
		/// Set by the constructor and used only by Init; the cast there throws InvalidCastException
		/// if the wrapped object is not a connection-point container.
		/// </summary>
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
		/// <summary>
		/// Null until the first add and again after the last remove; the list shares that lifetime
		/// with m_ConnectionPoint, and both are created and cleared together.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Lazy setup run under the lock by the first add_ call, or by the first add_ after the
		/// last remove released everything.
		/// </summary>
		private void Init()
		{
			System.Runtime.InteropServices.ComTypes.IConnectionPoint tmp = null;
			// Interface ID passed to FindConnectionPoint; the container returns the connection
			// point for the outgoing interface with this ID, or throws if it has none.
			Guid tmp2 = new Guid(new byte[] { 111, 245, 250, 220, 105, 56, 227, 70, 145, 77, 113, 192, 7, 45, 212, 96 });
			m_ConnectionPointContainer.FindConnectionPoint(ref tmp2, out tmp);
			m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)tmp;
			m_aEventSinkHelpers = new ArrayList();
		}

		/// <summary>
		/// Each call advises a new sink, so adding the same handler twice yields two sinks and two
		/// callbacks per event.
		/// </summary>
		public void add_OnMediaInsert(IVMDVDDriveEvents_OnMediaInsertEventHandler handler)
		{
			try
			{
				// Locking on this serializes every add_ and remove_ call, so Init, Advise and the
				// list updates cannot interleave.
				Monitor.Enter(this);
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				// The sink is advised before its delegate is set, so an event arriving in that
				// short gap is dropped by the sink's null check.
				IVMDVDDriveEvents_SinkHelper tmp = new IVMDVDDriveEvents_SinkHelper();
				int tmp2 = 0;
				m_ConnectionPoint.Advise(tmp, out tmp2);
				// The cookie is kept on the sink itself, which is how remove_ finds what to
				// Unadvise.
				tmp.m_dwCookie = tmp2;
				tmp.m_OnMediaInsertDelegate = handler;
				m_aEventSinkHelpers.Add(tmp);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Detaches at most one sink per call: the first whose insert delegate Equals the handler,
		/// so a handler added twice needs two removes.
		/// </summary>
		public void remove_OnMediaInsert(IVMDVDDriveEvents_OnMediaInsertEventHandler handler)
		{
			try
			{
				Monitor.Enter(this);
				// Null when nothing was ever added or after the last sink was removed; then the
				// call does nothing.
				if (m_aEventSinkHelpers != null)
				{
					// The count is taken before any removal and is the number the last-sink check
					// below compares against.
					int tmp = m_aEventSinkHelpers.Count;
					int index = 0;
					if (0 < tmp)
					{
						do
						{
							IVMDVDDriveEvents_SinkHelper tmp2 = (IVMDVDDriveEvents_SinkHelper)m_aEventSinkHelpers[index];
							// The null check skips sinks made for eject handlers; delegate Equals
							// compares target and method, so an equivalent new delegate also
							// matches.
							if (tmp2.m_OnMediaInsertDelegate !=null && (tmp2.m_OnMediaInsertDelegate.Equals(handler)))
							{
								// Removing from the list before Unadvise means the list entry is
								// already gone if Unadvise throws.
								m_aEventSinkHelpers.RemoveAt(index);
								m_ConnectionPoint.Unadvise(tmp2.m_dwCookie);
								// tmp is the count before RemoveAt, so tmp of 1 means the list is
								// now empty: with two sinks the first remove keeps the connection
								// point (tmp 2) and the second releases it (tmp 1).
								if (tmp <= 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								// Stops after the first match, which also keeps the loop from
								// reading indexes that shifted after RemoveAt.
								break;
							}
							index++;
						} while (index < tmp);
					}
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		public void add_OnMediaEject(IVMDVDDriveEvents_OnMediaEjectEventHandler handler)
		{
			try
			{
				Monitor.Enter(this);
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				IVMDVDDriveEvents_SinkHelper tmp = new IVMDVDDriveEvents_SinkHelper();
				int tmp2 = 0;
				m_ConnectionPoint.Advise(tmp, out tmp2);
				tmp.m_dwCookie = tmp2;
				tmp.m_OnMediaEjectDelegate = handler;
				m_aEventSinkHelpers.Add(tmp);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		public void remove_OnMediaEject(IVMDVDDriveEvents_OnMediaEjectEventHandler handler)
		{
			try
			{
				Monitor.Enter(this);
				if (m_aEventSinkHelpers != null)
				{
					int tmp = m_aEventSinkHelpers.Count;
					int index = 0;
					if (0 < tmp)
					{
						do
						{
							IVMDVDDriveEvents_SinkHelper tmp2 = (IVMDVDDriveEvents_SinkHelper)m_aEventSinkHelpers[index];
							if (tmp2.m_OnMediaEjectDelegate != null &&(tmp2.m_OnMediaEjectDelegate.Equals(handler)))
							{
								m_aEventSinkHelpers.RemoveAt(index);
								m_ConnectionPoint.Unadvise(tmp2.m_dwCookie);
								if (tmp <= 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
							index++;
						} while (index < tmp);
					}
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Only stores the container; no COM call happens until the first handler is added.
		/// </summary>
		public IVMDVDDriveEvents_EventProvider(Object container)
		{
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)container;
		}

		/// <summary>
		/// Only suppresses finalization; sinks stay advised until their handlers are removed
		/// through the remove_ methods.
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// Same pattern as the DVD sink for floppy-drive events: one delegate per sink, and the COM
	/// callback for the other kind is ignored.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class IVMFloppyDriveEvents_SinkHelper : IVMFloppyDriveEvents
	{
		public IVMFloppyDriveEvents_OnMediaInsertEventHandler m_OnMediaInsertDelegate;
		public IVMFloppyDriveEvents_OnMediaEjectEventHandler m_OnMediaEjectDelegate;
		public int m_dwCookie;

		public void OnMediaInsert(string bstrIsoFileName)
		{
			if (m_OnMediaInsertDelegate != null)
			{
				m_OnMediaInsertDelegate((string)bstrIsoFileName);
			}
		}

		public void OnMediaEject(string bstrIsoFileName)
		{
			if (m_OnMediaEjectDelegate != null)
			{
				m_OnMediaEjectDelegate((string)bstrIsoFileName);
			}
		}

		internal IVMFloppyDriveEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_OnMediaInsertDelegate = null;
			m_OnMediaEjectDelegate = null;
		}
	}

	/// <summary>
	/// Floppy counterpart of the DVD provider, with the same lazy Init, per-handler sinks,
	/// cookie-based Unadvise and release after the last sink is removed.
	/// </summary>
	internal sealed class IVMFloppyDriveEvents_EventProvider : IVMFloppyDriveEvents_Event, IDisposable
	{
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
		private System.Collections.ArrayList m_aEventSinkHelpers;
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Runs on the first add_ or after a full release, and asks the container for the
		/// connection point identified by the interface ID below.
		/// </summary>
		private void Init()
		{
			System.Runtime.InteropServices.ComTypes.IConnectionPoint tmp = null;
			Guid tmp2 = new Guid(new byte[] { 241, 202, 94, 219, 139, 172, 24, 75, 154, 30, 237, 143, 85, 13, 252, 6 });
			m_ConnectionPointContainer.FindConnectionPoint(ref tmp2, out tmp);
			m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)tmp;
			m_aEventSinkHelpers = new ArrayList();
		}

		/// <summary>
		/// Creates and advises a separate sink for this handler, so adding the same handler twice
		/// causes two callbacks per event.
		/// </summary>
		public void add_OnMediaInsert(IVMFloppyDriveEvents_OnMediaInsertEventHandler handler)
		{
			try
			{
				Monitor.Enter(this);
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				IVMFloppyDriveEvents_SinkHelper tmp = new IVMFloppyDriveEvents_SinkHelper();
				int tmp2 = 0;
				m_ConnectionPoint.Advise(tmp, out tmp2);
				tmp.m_dwCookie = tmp2;
				tmp.m_OnMediaInsertDelegate = handler;
				m_aEventSinkHelpers.Add(tmp);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Finds the first sink whose insert delegate equals the handler, unadvises it and, if it
		/// was the last sink, releases the connection point.
		/// </summary>
		public void remove_OnMediaInsert(IVMFloppyDriveEvents_OnMediaInsertEventHandler handler)
		{
			try
			{
				Monitor.Enter(this);
				if (m_aEventSinkHelpers != null)
				{
					int tmp = m_aEventSinkHelpers.Count;
					int index = 0;
					if (0 < tmp)
					{
						do
						{
							IVMFloppyDriveEvents_SinkHelper tmp2 = (IVMFloppyDriveEvents_SinkHelper)m_aEventSinkHelpers[index];
							if (tmp2.m_OnMediaInsertDelegate != null && (tmp2.m_OnMediaInsertDelegate.Equals(handler)))
							{
								m_aEventSinkHelpers.RemoveAt(index);
								m_ConnectionPoint.Unadvise(tmp2.m_dwCookie);
								// tmp is the list count from before the removal, so the value 1
								// marks the sink just removed as the last one.
								if (tmp <= 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
							index++;
						} while (index < tmp);
					}
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Eject variant of add: same locking and lazy Init, with the handler stored in the sink's
		/// eject field.
		/// </summary>
		public void add_OnMediaEject(IVMFloppyDriveEvents_OnMediaEjectEventHandler handler)
		{
			try
			{
				Monitor.Enter(this);
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				IVMFloppyDriveEvents_SinkHelper tmp = new IVMFloppyDriveEvents_SinkHelper();
				int tmp2 = 0;
				m_ConnectionPoint.Advise(tmp, out tmp2);
				tmp.m_dwCookie = tmp2;
				tmp.m_OnMediaEjectDelegate = handler;
				m_aEventSinkHelpers.Add(tmp);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Sinks created for insert handlers have a null eject delegate and are passed over by the
		/// match below.
		/// </summary>
		public void remove_OnMediaEject(IVMFloppyDriveEvents_OnMediaEjectEventHandler handler)
		{
			try
			{
				Monitor.Enter(this);
				if (m_aEventSinkHelpers != null)
				{
					int tmp = m_aEventSinkHelpers.Count;
					int index = 0;
					if (0 < tmp)
					{
						do
						{
							IVMFloppyDriveEvents_SinkHelper tmp2 = (IVMFloppyDriveEvents_SinkHelper)m_aEventSinkHelpers[index];
							if (tmp2.m_OnMediaEjectDelegate != null && (tmp2.m_OnMediaEjectDelegate.Equals(handler)))
							{
								m_aEventSinkHelpers.RemoveAt(index);
								m_ConnectionPoint.Unadvise(tmp2.m_dwCookie);
								if (tmp <= 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
							index++;
						} while (index < tmp);
					}
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Stores the container as IConnectionPointContainer; the cast fails immediately if the
		/// object is not one.
		/// </summary>
		public IVMFloppyDriveEvents_EventProvider(Object container)
		{
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)container;
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Sink for server-wide events: the provider sets only one of its four delegates, so the other
	/// three callbacks do nothing.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class IVMVirtualServerEvents_SinkHelper : IVMVirtualServerEvents
	{
		/// <summary>
		/// Each delegate field corresponds to one add_ method on the provider, and remove_ matches
		/// sinks through that same field.
		/// </summary>
		public IVMVirtualServerEvents_OnServiceEventEventHandler m_OnServiceEventDelegate;
		public IVMVirtualServerEvents_OnVMStateChangeEventHandler m_OnVMStateChangeDelegate;
		public IVMVirtualServerEvents_OnEventLoggedEventHandler m_OnEventLoggedDelegate;
		public IVMVirtualServerEvents_OnHeartbeatStoppedEventHandler m_OnHeartbeatStoppedDelegate;
		public int m_dwCookie;

		/// <summary>
		/// The int parameter is passed on unchanged; the cast is an identity conversion.
		/// </summary>
		public void OnServiceEvent(int UdtEventType)
		{
			if (m_OnServiceEventDelegate != null)
			{
				m_OnServiceEventDelegate((int)UdtEventType);
			}
		}

		/// <summary>
		/// Forwards the machine name and the new state value exactly as COM supplied them.
		/// </summary>
		public void OnVMStateChange(string bstrVMName, VMVMState vmState)
		{
			if (m_OnVMStateChangeDelegate != null)
			{
				m_OnVMStateChangeDelegate((string)bstrVMName, (VMVMState)vmState);
			}
		}

		public void OnEventLogged(int iUserEventId)
		{
			if (m_OnEventLoggedDelegate != null)
			{
				m_OnEventLoggedDelegate((int)iUserEventId);
			}
		}

		public void OnHeartbeatStopped(string bstrVMName)
		{
			if (m_OnHeartbeatStoppedDelegate != null)
			{
				m_OnHeartbeatStoppedDelegate((string)bstrVMName);
			}
		}

		internal IVMVirtualServerEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_OnServiceEventDelegate = null;
			m_OnVMStateChangeDelegate = null;
			m_OnEventLoggedDelegate = null;
			m_OnHeartbeatStoppedDelegate = null;
		}
	}

	/// <summary>
	/// Server-events counterpart of the drive providers, with four event kinds sharing one list of
	/// sinks and one connection point.
	/// </summary>
	internal sealed class IVMVirtualServerEvents_EventProvider : IVMVirtualServerEvents_Event, IDisposable
	{
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
		private System.Collections.ArrayList m_aEventSinkHelpers;
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// The connection point is shared by all four event kinds, so sinks for every kind are
		/// advised on it and counted in one list.
		/// </summary>
		private void Init()
		{
			System.Runtime.InteropServices.ComTypes.IConnectionPoint tmp = null;
			Guid tmp2 = new Guid(new byte[] { 51, 177, 70, 223, 79, 241, 104, 65, 190, 35, 130, 151, 29, 130, 106, 30 });
			m_ConnectionPointContainer.FindConnectionPoint(ref tmp2, out tmp);
			m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)tmp;
			m_aEventSinkHelpers = new ArrayList();
		}

		/// <summary>
		/// Advises one new sink per call, filling only its service-event delegate.
		/// </summary>
		public void add_OnServiceEvent(IVMVirtualServerEvents_OnServiceEventEventHandler handler)
		{
			try
			{
				Monitor.Enter(this);
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				IVMVirtualServerEvents_SinkHelper tmp = new IVMVirtualServerEvents_SinkHelper();
				int tmp2 = 0;
				m_ConnectionPoint.Advise(tmp, out tmp2);
				tmp.m_dwCookie = tmp2;
				tmp.m_OnServiceEventDelegate = handler;
				m_aEventSinkHelpers.Add(tmp);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// The count checked below covers sinks of all four kinds, so the connection point survives
		/// while any handler of any kind remains.
		/// </summary>
		public void remove_OnServiceEvent(IVMVirtualServerEvents_OnServiceEventEventHandler handler)
		{
			try
			{
				Monitor.Enter(this);
				if (m_aEventSinkHelpers != null)
				{
					int tmp = m_aEventSinkHelpers.Count;
					int index = 0;
					if (0 < tmp)
					{
						do
						{
							IVMVirtualServerEvents_SinkHelper tmp2 = (IVMVirtualServerEvents_SinkHelper)m_aEventSinkHelpers[index];
							if (tmp2.m_OnServiceEventDelegate != null && (tmp2.m_OnServiceEventDelegate.Equals(handler)))
							{
								m_aEventSinkHelpers.RemoveAt(index);
								m_ConnectionPoint.Unadvise(tmp2.m_dwCookie);
								// Because tmp is the total across all kinds, removing a service
								// handler while, for example, one state-change sink remains gives
								// tmp 2 and keeps the connection point.
								if (tmp <= 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
							index++;
						} while (index < tmp);
					}
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Same add sequence as the other events: lazy Init under the lock, Advise, store the
		/// cookie, set the state-change delegate, then add to the list.
		/// </summary>
		public void add_OnVMStateChange(IVMVirtualServerEvents_OnVMStateChangeEventHandler handler)
		{
			try
			{
				Monitor.Enter(this);
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				IVMVirtualServerEvents_SinkHelper tmp = new IVMVirtualServerEvents_SinkHelper();
				int tmp2 = 0;
				m_ConnectionPoint.Advise(tmp, out tmp2);
				tmp.m_dwCookie = tmp2;
				tmp.m_OnVMStateChangeDelegate = handler;
				m_aEventSinkHelpers.Add(tmp);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Matches only sinks whose state-change delegate is set and equal to the handler; the
		/// first match is unadvised and the loop stops.
		/// </summary>
		public void remove_OnVMStateChange(IVMVirtualServerEvents_OnVMStateChangeEventHandler handler)
		{
			try
			{
				Monitor.Enter(this);
				if (m_aEventSinkHelpers != null)
				{
					int tmp = m_aEventSinkHelpers.Count;
					int index = 0;
					if (0 < tmp)
					{
						do
						{
							IVMVirtualServerEvents_SinkHelper tmp2 = (IVMVirtualServerEvents_SinkHelper)m_aEventSinkHelpers[index];
							if (tmp2.m_OnVMStateChangeDelegate != null && (tmp2.m_OnVMStateChangeDelegate.Equals(handler)))
							{
								m_aEventSinkHelpers.RemoveAt(index);
								m_ConnectionPoint.Unadvise(tmp2.m_dwCookie);
								if (tmp <= 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
							index++;
						} while (index < tmp);
					}
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Advises a fresh sink carrying only the event-logged delegate.
		/// </summary>
		public void add_OnEventLogged(IVMVirtualServerEvents_OnEventLoggedEventHandler handler)
		{
			try
			{
				Monitor.Enter(this);
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				IVMVirtualServerEvents_SinkHelper tmp = new IVMVirtualServerEvents_SinkHelper();
				int tmp2 = 0;
				m_ConnectionPoint.Advise(tmp, out tmp2);
				tmp.m_dwCookie = tmp2;
				tmp.m_OnEventLoggedDelegate = handler;
				m_aEventSinkHelpers.Add(tmp);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// After the last sink of any kind is removed, both shared fields are null and the next add
		/// calls Init again.
		/// </summary>
		public void remove_OnEventLogged(IVMVirtualServerEvents_OnEventLoggedEventHandler handler)
		{
			try
			{
				Monitor.Enter(this);
				if (m_aEventSinkHelpers != null)
				{
					int tmp = m_aEventSinkHelpers.Count;
					int index = 0;
					if (0 < tmp)
					{
						do
						{
							IVMVirtualServerEvents_SinkHelper tmp2 = (IVMVirtualServerEvents_SinkHelper)m_aEventSinkHelpers[index];
							if (tmp2.m_OnEventLoggedDelegate != null && (tmp2.m_OnEventLoggedDelegate.Equals(handler)))
							{
								m_aEventSinkHelpers.RemoveAt(index);
								m_ConnectionPoint.Unadvise(tmp2.m_dwCookie);
								if (tmp <= 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
							index++;
						} while (index < tmp);
					}
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Advises a fresh sink carrying only the heartbeat-stopped delegate.
		/// </summary>
		public void add_OnHeartbeatStopped(IVMVirtualServerEvents_OnHeartbeatStoppedEventHandler handler)
		{
			try
			{
				Monitor.Enter(this);
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				IVMVirtualServerEvents_SinkHelper tmp = new IVMVirtualServerEvents_SinkHelper();
				int tmp2 = 0;
				m_ConnectionPoint.Advise(tmp, out tmp2);
				tmp.m_dwCookie = tmp2;
				tmp.m_OnHeartbeatStoppedDelegate = handler;
				m_aEventSinkHelpers.Add(tmp);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Removes one heartbeat sink per call; extra calls with a handler that no sink holds
		/// change nothing.
		/// </summary>
		public void remove_OnHeartbeatStopped(IVMVirtualServerEvents_OnHeartbeatStoppedEventHandler handler)
		{
			try
			{
				Monitor.Enter(this);
				if (m_aEventSinkHelpers != null)
				{
					int tmp = m_aEventSinkHelpers.Count;
					int index = 0;
					if (0 < tmp)
					{
						do
						{
							IVMVirtualServerEvents_SinkHelper tmp2 = (IVMVirtualServerEvents_SinkHelper)m_aEventSinkHelpers[index];
							if (tmp2.m_OnHeartbeatStoppedDelegate != null && (tmp2.m_OnHeartbeatStoppedDelegate.Equals(handler)))
							{
								m_aEventSinkHelpers.RemoveAt(index);
								m_ConnectionPoint.Unadvise(tmp2.m_dwCookie);
								if (tmp <= 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
							index++;
						} while (index < tmp);
					}
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Stores the container without calling it; the first add_ performs the connection-point
		/// lookup.
		/// </summary>
		public IVMVirtualServerEvents_EventProvider(Object container)
		{
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)container;
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// Sink for per-machine events, following the same one-delegate-per-sink rule as the other
	/// helpers.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class IVMVirtualMachineEvents_SinkHelper : IVMVirtualMachineEvents
	{
		/// <summary>
		/// Six delegate fields for six callbacks; a sink forwards only through the field its
		/// creator set.
		/// </summary>
		public IVMVirtualMachineEvents_OnStateChangeEventHandler m_OnStateChangeDelegate;
		public IVMVirtualMachineEvents_OnRequestShutdownEventHandler m_OnRequestShutdownDelegate;
		public IVMVirtualMachineEvents_OnResetEventHandler m_OnResetDelegate;
		public IVMVirtualMachineEvents_OnTripleFaultEventHandler m_OnTripleFaultDelegate;
		public IVMVirtualMachineEvents_OnHeartbeatStoppedEventHandler m_OnHeartbeatStoppedDelegate;
		public IVMVirtualMachineEvents_OnConfigurationChangedEventHandler m_OnConfigurationChangedDelegate;
		public int m_dwCookie;

		/// <summary>
		/// Passes the new state value straight to the delegate.
		/// </summary>
		public void OnStateChange(VMVMState vmState)
		{
			if (m_OnStateChangeDelegate != null)
			{
				m_OnStateChangeDelegate((VMVMState)vmState);
			}
		}

		/// <summary>
		/// Parameterless callbacks such as this one simply invoke the delegate when it is set.
		/// </summary>
		public void OnRequestShutdown()
		{
			if (m_OnRequestShutdownDelegate != null)
			{
				m_OnRequestShutdownDelegate();
			}
		}

		public void OnReset()
		{
			if (m_OnResetDelegate != null)
			{
				m_OnResetDelegate();
			}
		}

		public void OnTripleFault()
		{
			if (m_OnTripleFaultDelegate != null)
			{
				m_OnTripleFaultDelegate();
			}
		}

		public void OnHeartbeatStopped()
		{
			if (m_OnHeartbeatStoppedDelegate != null)
			{
				m_OnHeartbeatStoppedDelegate();
			}
		}

		/// <summary>
		/// The value arrives as object and is handed on without conversion, so the handler has to
		/// check its runtime type.
		/// </summary>
		public void OnConfigurationChanged(string bstrConfiguration, object bstrValue)
		{
			if (m_OnConfigurationChangedDelegate != null)
			{
				m_OnConfigurationChangedDelegate((string)bstrConfiguration, (object)bstrValue);
			}
		}

		/// <summary>
		/// The cookie starts at 0 and every delegate starts null; the creator fills them in after
		/// Advise.
		/// </summary>
		internal IVMVirtualMachineEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_OnStateChangeDelegate = null;
			m_OnRequestShutdownDelegate = null;
			m_OnResetDelegate = null;
			m_OnTripleFaultDelegate = null;
			m_OnHeartbeatStoppedDelegate = null;
			m_OnConfigurationChangedDelegate = null;
		}
	}
}
