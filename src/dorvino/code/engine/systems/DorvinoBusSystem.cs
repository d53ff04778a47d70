/*
 * Holds posted events per event ID for a short time and delivers each one once to each named
 * consumer that polls for it. PostPersistentEvent stores the event under a running ID and calls
 * the preprocessing listeners. ProcessPersistentEvents calls the callback for every stored event
 * of an ID that the consumer name has not yet received. LateUpdate counts down each event's frames
 * and drops expired ones. Awake must run before anything posts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace dorvino.code.engine.systems
{
	/// <summary>
	/// System that processes several messages and maps changes to the Entitysystem in the correct fashion.
	/// </summary>
	public class DorvinoBusSystem : MonoBehaviour
	{
		/// Delegates

		public delegate void FrameEventCallback(DorvinoEventArgs eventArgs);
		public delegate void EventPreprocessorHandler(uint eventId, DorvinoEventArgs eventArgs);

		/// structs
		
		public struct PersistentEvent
		{
			public DorvinoEventArgs EventData;
			/// <summary>
			/// Drops by 1 in each LateUpdate and the event is removed once below zero, so an event
			/// posted at 1 survives two LateUpdates.
			/// </summary>
			public float Frames;
			public int Id;

			public PersistentEvent(int id, DorvinoEventArgs eventArgs = null)
			{
				EventData = eventArgs;
				Frames = 1f;
				Id = id;
			}
		}

		public struct FrameEvent
		{
			public int EntityId;
			public DorvinoEventArgs EventData;

			public FrameEvent(int entityId, DorvinoEventArgs eventArgs = null)
			{
				EntityId = entityId;
				EventData = eventArgs;
			}
		}

		public event EventPreprocessorHandler OnPreprocessEvent;

		Dictionary<uint, List<PersistentEvent>> persistentEvents;
		/// <summary>
		/// Consumer name to event IDs already delivered; cleared only by FlushEventsRecords, so it
		/// grows with every event served.
		/// </summary>
		Dictionary<string, List<int>> servedEvents;
		/// <summary>
		/// Unique across all event IDs, so served records can tell events apart; reset in Awake.
		/// </summary>
		int persistentEventId = 0;

		public bool isSystemOnline = false;

		public void LateUpdate()
		{
			TryClearPersistentEvents();
		}

		public void Awake()
		{
			persistentEvents = new Dictionary<uint, List<PersistentEvent>>();
			servedEvents = new Dictionary<string, List<int>>();

			persistentEventId = 0;

			isSystemOnline = true;

			DorvinoDebug.Log("Dorvino Bus System Online!");
		}

		public void FlushEventsRecords()
		{
			servedEvents.Clear();
			persistentEvents.Clear();
		}

		/// <summary>
		/// Creates an event that lives for a short number of frames and
		/// is served once to each named consumer.
		/// </summary>
		/// <param name="eventId">Event identifier.</param>
		public void PostPersistentEvent(uint eventId, float quantity)
		{
			PostPersistentEvent(eventId, new QuantityEventArgs { Amount = quantity });
		}

		/// <summary>
		/// Creates an event that lives for a short number of frames and
		/// is served once to each named consumer.
		/// </summary>
		/// <param name="eventId">Event identifier.</param>
		public void PostPersistentEvent(uint eventId, DorvinoEventArgs eventArgs = null)
		{
			if (!isSystemOnline)
			{
				Debug.LogError("PostPersistent Event Was called before system is initialized. Please check you don't spawn Entity objects before Initializing is done!");
				return;
			}

			PersistentEvent persistentEvent = new PersistentEvent(persistentEventId++, eventArgs);

			List<PersistentEvent> persistents;

			if(!persistentEvents.TryGetValue(eventId, out persistents))
			{
				persistents = new List<PersistentEvent>();
			}

			persistents.Add(persistentEvent);
			// Writing back stores the list when it was newly created.
			persistentEvents[eventId] = persistents;

			if(OnPreprocessEvent != null)
				OnPreprocessEvent(eventId, eventArgs);
		}

		public void ProcessPersistentEvents(uint eventId, string name, FrameEventCallback callback)
		{
			if (!persistentEvents.ContainsKey(eventId))
			{
				return;
			}
			
			if(!servedEvents.ContainsKey(name))
				servedEvents.Add(name, new List<int>());

			for(int i = 0; i < persistentEvents[eventId].Count; i++)
			{
				int id = persistentEvents[eventId][i].Id;

				// A consumer that polls twice in the same frame receives each event only once.
				if(servedEvents[name].Contains(id))
					continue;

				servedEvents[name].Add(id);

				// The stored list is appended on posting, so callbacks run in posting order.
				callback(persistentEvents[eventId][i].EventData);
			}
		}

		void TryClearPersistentEvents()
		{		
			// cleanup
			foreach (KeyValuePair<uint, List<PersistentEvent>> persistentEventDict in persistentEvents)
			{
				List<PersistentEvent> persistentEventList = persistentEventDict.Value;
				for (int j = 0; j < persistentEventList.Count; j++)
				{
					PersistentEvent persistentEvent = persistentEventList[j];
					persistentEvent.Frames -= 1f;
					persistentEventList[j] = persistentEvent;
				}
				
				persistentEventList.RemoveAll(x => x.Frames < 0);
			}
		}

		/// <summary>
		/// Packs entityId into the high 32 bits and eventId into the low 32, e.g. entity 2, event 5
		/// gives 0x0000000200000005.
		/// </summary>
		ulong EntityEventKey(int entityId, uint eventId)
		{
			return (((ulong)entityId) << 32) | eventId;
		}
	}
}
