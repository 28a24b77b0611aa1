/*
 * Keeps a single shared queue of delayed callbacks, built by the static constructor and reached
 * through Instance.
 */
using System;
using System.Collections.Generic;

namespace RhythmDestruction_Windows.Source.Engine
{
    class EventManager
    {
        List<Event> events = new List<Event>();
        private static readonly EventManager instance;

        static EventManager() { instance = new EventManager(); }

        private EventManager() { }
        
        public void AddEvent(int delayInMS, CallbackFunction callback, int param1)
        {
            Event newEvent = new Event(delayInMS, callback, param1);
            events.Add(newEvent);
        }

        public static EventManager Instance { get { return instance; } }

        /// <summary>
        /// Fires at most one event per call: the first in add order whose elapsed ticks strictly
        /// exceed its delay. Any other due event behind it waits for a later call.
        /// </summary>
        public void Update()
        {
            int curTicks = Environment.TickCount;
            for (int i = 0; i < events.Count; i++)
            {
                if (curTicks - events[i].startTime > events[i].delayTillEvent)
                {
                    events[i].FireCallback();
                    events.RemoveAt(i);
                    break; // The next event will be fired once this method is called again.
                }
            }
        }


    }
}
