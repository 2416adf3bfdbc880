/*
 * Throttles seek bar progress changes: IsProgressChangeDelay returns true within DelayTime
 * milliseconds (default 300) of the last accepted change.
 */
using System;
namespace Shared
{
    public class BaseSeekBar : View
    {
        private int DelayTime = 300;
        private DateTime delayDateTime = DateTime.MinValue;
        public int ProgressChangeDelayTime
        {
            get { return DelayTime; }
            set { DelayTime = value; }
        }

        public bool IsProgressChangeDelay()
        {
            if ((DateTime.Now - delayDateTime).TotalMilliseconds < DelayTime)
            {
                return true;
            }
            // Restarting the window only on acceptance lets rapid calls through once per window,
            // and the MinValue start accepts the first call.
            delayDateTime = DateTime.Now;
            return false;
        }
    }
}
