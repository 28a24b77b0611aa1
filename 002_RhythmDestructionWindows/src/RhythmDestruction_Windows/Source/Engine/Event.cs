/*
 * Holds one delayed callback, recording the tick count at creation along with the delay and the
 * int argument, so EventManager can tell when the delay has passed and then call FireCallback.
 */
using System;

namespace RhythmDestruction_Windows.Source.Engine
{
    class Event
    {
        public int startTime, delayTillEvent;
        public CallbackFunction callback;
        public int callbackParam;

        public Event(int delayInMS, CallbackFunction func, int param1)
        {
            startTime = Environment.TickCount;
            delayTillEvent = delayInMS;
            callback = func;
            callbackParam = param1;
        }

        public void FireCallback()
        {
            callback(callbackParam);
        }
    }
}
