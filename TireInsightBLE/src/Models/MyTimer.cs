/*
 * Wraps Device.StartTimer so that a run can be ended. Each Start makes a new token, and a tick
 * keeps repeating only while its token is still the current one.
 */
using System;
using Xamarin.Forms;

namespace TireInsightBLE.Models
{
    /// <summary>
    /// Calls an action on the main thread at each interval, from Start until Stop.
    /// </summary>
    public class MyTimer
    {
        private readonly TimeSpan interval;
        private readonly Action callback;
        private object running;

        public MyTimer(TimeSpan timespan, Action callback)
        {
            interval = timespan;
            this.callback = callback;
        }

        public void Start()
        {
            // A second Start without Stop ends the old loop at its next tick. A Stop made inside
            // the callback ends the loop right after that tick.
            object run = running = new object();
            Device.StartTimer(interval, () =>
            {
                if (run != running)
                {
                    return false;
                }
                callback();
                return run == running;
            });
        }

        public void Stop()
        {
            running = null;
        }
    }
}
