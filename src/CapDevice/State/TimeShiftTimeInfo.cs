/*
 * Plain mutable holder for time-shift timing: start time, record start and stop, duration,
 * position, ring-buffer flag.
 */
using System;

namespace Controllayer.CapDevice.State
{
    public sealed class TimeShiftTimeInfo
    {
        public UInt32 m_unStartTimeshiftTime;
        public Int64 m_lStartSbeRecordTime;
        public Int64 m_lStopSbeRecordTime;
        public Int64 m_lDuration;
        public Int64 m_lCurrentPos;
        public bool m_bIsRingBuffer;
    }
}
