using System;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.Sys.Events
{
	/// <summary>
	/// Allows event handlers to be registered without the event source keeping
	/// the listening object alive.
	/// 
	/// The listener is only held by a weak reference. When the event is raised after
	/// the listener has been collected, the handler deregisters itself.
	/// 
	/// All delegates passed to <see cref="Register{TEventSource,TEventListener}"/> must be static,
	/// so that they do not capture the listener themselves.
	/// </summary>
	public sealed class WeakEventHandler
	{
		/// <summary>
		/// Only a weak reference to the listener is kept. The registered handler reaches the
		/// listener through this field alone, so the event source keeps this object alive but not
		/// the listener.
		/// </summary>
		internal readonly WeakReference ListeningReference;
		internal ZetaAction DeregisterCode;

		internal WeakEventHandler(Object listeningObject)
		{
			ListeningReference = new WeakReference(listeningObject);
		}

		/// <summary>
		/// Registers an event handler without needing to explicitly revoke the registration.
		/// </summary>
		/// <param name="senderObject">The object raising the event.</param>
		/// <param name="registerEvent">Registerer for the event.  E.g. (source, handler) => source.SomeEvent += handler</param>
		/// <param name="deregisterEvent">Deregisterer for the event.  E.g. (source, handler) => source.SomeEvent -= handler</param>
		/// <param name="listeningObject">The object that is interested in receiving the event indirectly.</param>
		/// <param name="forwarderAction">The action that occurs when the event is raised.
		/// E.g. <code>(EventListener o, object source, EventArgs args) => o.TheEventHandler(source, args)</code>.
		/// The signature <code>(EventListener o, object source, EventArgs args)</code> is fixed by WeakEventHandler.
		/// </param>
		public static WeakEventHandler Register<TEventSource, TEventListener>(
			TEventSource senderObject,
			ZetaAction<TEventSource, EventHandler> registerEvent,
			ZetaAction<TEventSource, EventHandler> deregisterEvent,
			TEventListener listeningObject,
			ZetaAction<TEventListener, Object, EventArgs> forwarderAction)
			where TEventSource : class
			where TEventListener : class
		{
			if (senderObject == null)
			{
				throw new ArgumentNullException("senderObject");
			}
			if (listeningObject == null)
			{
				throw new ArgumentNullException("listeningObject");
			}

			VerifyDelegate(registerEvent, "registerEvent");
			VerifyDelegate(deregisterEvent, "deregisterEvent");
			VerifyDelegate(forwarderAction, "forwarderAction");

			WeakEventHandler returnResult = new WeakEventHandler(listeningObject);
			EventHandler weakEventHandler = returnResult.MakeDeregisterCodeAndWeakEventHandler(senderObject, deregisterEvent, forwarderAction);
			// DeregisterCode is assigned before the handler is attached, so an event raised during
			// registration can already deregister it.
			registerEvent(senderObject, weakEventHandler);
			return returnResult;
		}

		internal static void VerifyDelegate(Delegate d, string parameterName)
		{
			if (d == null)
			{
				throw new ArgumentNullException(parameterName);
			}
			// A delegate bound to an instance holds that instance strongly. If that instance is
			// the listener, the event source would keep it alive.
			if (!d.Method.IsStatic)
			{
				throw new ArgumentException(Resources.WeakEventHandler_VerifyDelegate, parameterName);
			}
		}

		/// <summary>
		/// This method does the leg work.  It creates the event handler that actually gets registered (a closure around the forwarderAction).
		/// It also Initializes the primary variable of this object, DeregisterCode.  DeregisterCode can be used to Deregister the event handler created.
		/// In addition, it attempts to Deregister itself if the listening object has died.
		/// </summary>
		private EventHandler MakeDeregisterCodeAndWeakEventHandler<TEventSource, TEventListener>(
			TEventSource senderObject,
			ZetaAction<TEventSource, EventHandler> deregisterEvent,
			ZetaAction<TEventListener, Object, EventArgs> forwarderAction)
			where TEventSource : class
			where TEventListener : class
		{
			EventHandler weakHandler = null;
			DeregisterCode = () =>
												{
													deregisterEvent(senderObject, weakHandler);
													return;
												};

			weakHandler = (object sender, EventArgs args) =>
																{
																	// Read Target once into a local. This keeps the
																	// listener reachable between the null check and the
																	// forward call.
																	var listeningObject = (TEventListener)ListeningReference.Target;
																	if (listeningObject != null)
																	{
																		forwarderAction(listeningObject, sender, args);
																	}
																	else
																	{
																		// Cleanup happens only when the event is raised.
																		// Until then this small handler stays attached to
																		// the source.
																		Deregister();
																	}
																};
			return weakHandler;
		}

		/// <summary>
		/// Deregisters the event handler with DeregisterCode, if that has not happened yet.
		/// This is also called automatically when the event is raised after the listening object has expired.
		/// This method also sets DeregisterCode to null.
		/// </summary>
		public void Deregister()
		{
			if (DeregisterCode != null)
			{
				DeregisterCode();
				// Clearing the field makes later calls do nothing, so deregistration runs at most
				// once.
				DeregisterCode = null;
			}
		}
	}
}
