/*
 * Reports a device's time-shift position and duration as 64-bit values, with the state defaulting
 * to TIMESHIFT_STATE.
 */
using System;

namespace Controllayer
{
    public class TIMESHIFT_EVENT_INFO
    {
        public string strDisplayName;
        public DeviceState eState = DeviceState.TIMESHIFT_STATE;
        public Int64 lCurrentPos;
        public Int64 lDuration;
        public bool bIsTimeShiftMode;
        public bool bIsRingBuffer;
    }
}
