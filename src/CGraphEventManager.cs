/*
 * Routes notifications between parts of the program by numeric event ID. Each CTRL_EVENT_ID value
 * handled here has its own private EventHandler, so callers never touch the events directly.
 * RegEvent and UnRegEvent add or remove a handler on the event chosen by the ID. PostEvent wraps
 * the caller's object in an args instance and notifies whoever is subscribed to that ID at that
 * moment. Callers normally share one instance through the lazily created Singleton, because a
 * handler registered on one instance is never called by PostEvent on another. IDs with no case
 * here are ignored without error.
 */
using System;
using InfoTracker;
using System.Threading;

namespace Controllayer
{
    /// <summary>
    /// Holds no state besides the subscriber lists, so every behaviour depends on the order in
    /// which registrations and posts happen across the program.
    /// </summary>
    public sealed class CGraphEventManager
    {
        /// <summary>
        /// Volatile makes the instance reference written inside the lock visible to other threads
        /// that read it outside the lock, so they never see a stale null after creation.
        /// </summary>
        static private volatile CGraphEventManager m_objInstance = null;
        /// <summary>
        /// Serves only as the monitor for creating the singleton; subscriptions and posts never
        /// take this lock.
        /// </summary>
        static private object m_objInstanceLock = new object();
        static public CGraphEventManager Singleton
        {
            get
            {
                // The first check avoids taking the lock on every access once the instance exists.
                if (m_objInstance == null)
                {
                    lock (m_objInstanceLock)
                    {
                        // A second check under the lock is needed because two threads can both
                        // pass the first check; without it each would create its own instance with
                        // separate handler lists.
                        if (m_objInstance == null)
                            m_objInstance = new CGraphEventManager();
                    }
                }
                return m_objInstance;
            }
        }

        /// <summary>
        /// Each ID has its own event; these stay private so outside code can only subscribe through
        /// RegEvent and can only trigger them through PostEvent.
        /// </summary>
        private event EventHandler OnSampleEvent;
        private event EventHandler OnReBuildGraphEvent;
        private event EventHandler OnGraphIsReadyEvent;
        private event EventHandler OnReflashDeviceListEvent;
        private event EventHandler OnHotButtonPressEvent;
        private event EventHandler OnRecordInformationEvent;
        private event EventHandler OnMicInfoChangeEvent;
        private event EventHandler OnSignalInfoEvent;
        private event EventHandler OnGraphInfoEvent;
        private event EventHandler OnTimeShiftInfoEvent;
        private event EventHandler OnLiveEditTSFinishEvent;
        private event EventHandler OnScreenCaptureInfoEvent;
        private event EventHandler OnNoEnoughSpaceEvent;
        private event EventHandler OnSourceChangeEvent;
        private event EventHandler OnStreamInformationEvent;
        private event EventHandler OnSlaveInfoEvent;
        private event EventHandler OnRefreshAudioInEvent;
        private event EventHandler OnRealTimeFPSEvent;
        private event EventHandler OnInstantHighlightExpostEvent;
        private event EventHandler OnMultiStreamInformationEvent;

        /// <summary>
        /// The temperature event follows the same RegEvent, UnRegEvent and PostEvent path as the
        /// events above.
        /// </summary>
        private event EventHandler OnRealTimeHwTemperatureEvent;

        /// <summary>
        /// The constructor is public and only writes enter and exit log lines. An instance made
        /// here has empty subscriber lists that are separate from the Singleton's.
        /// </summary>
        public CGraphEventManager()
        {
            CAVerDebug.Log("+");
            CAVerDebug.Log("-");
        }

        /// <summary>
        /// Adds eHandler to the event for eEID. Registering the same delegate twice puts it in the
        /// list twice, so one post calls it twice. An ID with no case below changes nothing and is
        /// not reported.
        /// </summary>
        public void RegEvent(CTRL_EVENT_ID eEID, EventHandler eHandler)
        {
            CAVerDebug.Log("+ RegEvent event id={0}", eEID);

            // A null handler is rejected with a log line instead of being added, so a later post
            // never sees a null entry from here.
            if (eHandler != null)
            {
                switch (eEID)
                {
                    case CTRL_EVENT_ID.SAMPLE:
                        OnSampleEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.REBUILD_GRAPH:
                        OnReBuildGraphEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.GRAPH_READY:
                        OnGraphIsReadyEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.REFLASH_DEVICE:
                        OnReflashDeviceListEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.HOT_BUTTON:
                        OnHotButtonPressEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.RECORD_INFO:
                        OnRecordInformationEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.MIC_INFO:
                        OnMicInfoChangeEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.SIGNAL_INFO:
                        OnSignalInfoEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.GRAPH_INFO:
                        OnGraphInfoEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.TIMESHIFT_INFO:
                        OnTimeShiftInfoEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.LIVEEDIT_TS_FINISH:
                        OnLiveEditTSFinishEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.SCREEN_CAPTURE_INFO:
                        OnScreenCaptureInfoEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.NO_ENOUGH_SPACE:
                        OnNoEnoughSpaceEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.SOURCE_INFO_CHANGE:
                        OnSourceChangeEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.STREAM_INFO:
                        OnStreamInformationEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.MULTI_STREAM_INFO:
                        OnMultiStreamInformationEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.SLAVE_INFO:
                        OnSlaveInfoEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.REFRESH_AUDIO_IN:
                        OnRefreshAudioInEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.REALTIME_FPS:
                        OnRealTimeFPSEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.INSTANT_HIGHLIGHT_EXPORT:
                        OnInstantHighlightExpostEvent += eHandler;
                        break;
                    case CTRL_EVENT_ID.HW_TEMPERATURE:
                        OnRealTimeHwTemperatureEvent += eHandler;
                        break;
                    // IDs missing from this switch fall through silently, so a new ID must get a
                    // case here, in UnRegEvent and in PostEvent, or its handlers are never stored
                    // or called.
                    default:
                        break;
                }
            }
            else
                CAVerDebug.Log("RegEvent failed!!");
            
            CAVerDebug.Log("-");
        }

        /// <summary>
        /// Removes eHandler from the event for eEID. By normal delegate rules, removing a handler
        /// that was never added leaves the list unchanged. If the handler was added twice, one
        /// removal takes out only one copy.
        /// </summary>
        public void UnRegEvent(CTRL_EVENT_ID eEID, EventHandler eHandler)
        {
            CAVerDebug.Log("+ UnRegEvent event id={0}", eEID);
            
            // A null handler is only logged. The switch is skipped, so no event is touched.
            if (eHandler != null)
            {
                switch (eEID)
                {
                    case CTRL_EVENT_ID.SAMPLE:
                        OnSampleEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.REBUILD_GRAPH:
                        OnReBuildGraphEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.GRAPH_READY:
                        OnGraphIsReadyEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.REFLASH_DEVICE:
                        OnReflashDeviceListEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.HOT_BUTTON:
                        OnHotButtonPressEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.RECORD_INFO:
                        OnRecordInformationEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.MIC_INFO:
                        OnMicInfoChangeEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.SIGNAL_INFO:
                        OnSignalInfoEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.GRAPH_INFO:
                        OnGraphInfoEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.TIMESHIFT_INFO:
                        OnTimeShiftInfoEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.LIVEEDIT_TS_FINISH:
                        OnLiveEditTSFinishEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.SCREEN_CAPTURE_INFO:
                        OnScreenCaptureInfoEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.NO_ENOUGH_SPACE:
                        OnNoEnoughSpaceEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.SOURCE_INFO_CHANGE:
                        OnSourceChangeEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.STREAM_INFO:
                        OnStreamInformationEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.MULTI_STREAM_INFO:
                        OnMultiStreamInformationEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.SLAVE_INFO:
                        OnSlaveInfoEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.REFRESH_AUDIO_IN:
                        OnRefreshAudioInEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.REALTIME_FPS:
                        OnRealTimeFPSEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.INSTANT_HIGHLIGHT_EXPORT:
                        OnInstantHighlightExpostEvent -= eHandler;
                        break;
                    case CTRL_EVENT_ID.HW_TEMPERATURE:
                        OnRealTimeHwTemperatureEvent -= eHandler;
                        break;
                    // An unknown ID is ignored here, just as in RegEvent, so no error is reported.
                    default:
                        break;
                }
            }
            else 
                CAVerDebug.Log("UnRegEvent failed!!");

            CAVerDebug.Log("-");
        }

        /// <summary>
        /// Builds the args for eEID from objParam and notifies that ID's subscribers. Each case
        /// first checks for at least one subscriber, so posting an ID nobody listens to does
        /// nothing and does not even read objParam. GRAPH_READY is dispatched on a new background
        /// thread. Every other case calls its handlers from the thread that called PostEvent.
        /// </summary>
        public void PostEvent(CTRL_EVENT_ID eEID, object objParam)
        {
            CAVerDebug.Log("+ PostEvent EventID={0}", eEID);
            {
                CAVerDebug.Log("+ thread PostEvent EventID={0}", eEID);
                switch (eEID)
                {
                    // objParam is not used for this ID. Subscribers get a plain EventArgs with no
                    // payload.
                    case CTRL_EVENT_ID.INSTANT_HIGHLIGHT_EXPORT:
                        if (OnInstantHighlightExpostEvent != null)
                        {                            
                            EventArgs e = new EventArgs();
                            // this = Sender
                            OnInstantHighlightExpostEvent.Raise(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.SAMPLE:
                        if (OnSampleEvent != null)
                        {
                            // Unboxing needs objParam to be a boxed UInt16. For example,
                            // PostEvent(SAMPLE, (UInt16)5) works, but PostEvent(SAMPLE, 5) boxes
                            // an int, so the cast throws InvalidCastException. A null objParam
                            // throws NullReferenceException here, but only when someone is
                            // subscribed.
                            SampleArgs e = new SampleArgs((UInt16)objParam);
                            // this = Sender
                            OnSampleEvent.Raise(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.REBUILD_GRAPH:
                        if (OnReBuildGraphEvent != null)
                        {
                            EventArgs e = new EventArgs();
                            // this = Sender
                            OnReBuildGraphEvent.Raise(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.GRAPH_READY:
                        // PostEvent returns at once for this ID, so handlers run later on a
                        // background thread and may run alongside the caller. The subscriber check
                        // is made inside the thread, so it sees registrations as they are when the
                        // thread runs, not when the event was posted. The lambda's parameter is
                        // not used; objParam and this are captured instead.
                        new Thread(o =>
                        {
                            if (OnGraphIsReadyEvent != null)
                            {
                                CtrlArgs e = new CtrlArgs(objParam);
                                // this = Sender
                                OnGraphIsReadyEvent.Raise(this, e);
                            }
                        })
                            { IsBackground = true }
                            .Start();
                        break;
                    case CTRL_EVENT_ID.REFLASH_DEVICE:
                        if (OnReflashDeviceListEvent != null)
                        {
                            // The remaining cases wrap objParam unchanged in CtrlArgs, so each
                            // subscriber must know which payload type goes with each ID and cast
                            // it itself.
                            CtrlArgs e = new CtrlArgs(objParam);
                            // this = Sender
                            OnReflashDeviceListEvent.Raise(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.HOT_BUTTON:
                        if (OnHotButtonPressEvent != null)
                        {
                            CtrlArgs e = new CtrlArgs(objParam);
                            // this = Sender
                            OnHotButtonPressEvent.Raise(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.RECORD_INFO:
                        if (OnRecordInformationEvent != null)
                        {
                            CtrlArgs e = new CtrlArgs(objParam);
                            // this = Sender
                            OnRecordInformationEvent.Raise(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.MIC_INFO:
                        if (OnMicInfoChangeEvent != null)
                        {
                            CtrlArgs e = new CtrlArgs(objParam);
                            // this = Sender
                            OnMicInfoChangeEvent.Raise(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.SIGNAL_INFO:
                        if (OnSignalInfoEvent != null)
                        {
                            CtrlArgs e = new CtrlArgs(objParam);
                            // this = Sender
                            OnSignalInfoEvent.Raise(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.GRAPH_INFO:
                        if (OnGraphInfoEvent != null)
                        {
                            // When there is a subscriber, the posting thread is blocked for 100
                            // milliseconds before the handlers are called. With no subscriber,
                            // there is no delay.
                            System.Threading.Thread.Sleep(100);

                            CtrlArgs e = new CtrlArgs(objParam);
                            // this = Sender
                            OnGraphInfoEvent.Raise(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.TIMESHIFT_INFO:
                        if (OnTimeShiftInfoEvent != null)
                        {
                            CtrlArgs e = new CtrlArgs(objParam);
                            // this = Sender
                            OnTimeShiftInfoEvent.Raise(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.LIVEEDIT_TS_FINISH:
                        if (OnLiveEditTSFinishEvent != null)
                        {
                            CtrlArgs e = new CtrlArgs(objParam);
                            // this = Sender
                            OnLiveEditTSFinishEvent.Raise(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.SCREEN_CAPTURE_INFO:
                        if (OnScreenCaptureInfoEvent != null)
                        {
                            CtrlArgs e = new CtrlArgs(objParam);
                            // this = Sender
                            OnScreenCaptureInfoEvent.Raise(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.NO_ENOUGH_SPACE:
                        if (OnNoEnoughSpaceEvent != null)
                        {
                            CtrlArgs e = new CtrlArgs(objParam);
                            // this = Sender
                            OnNoEnoughSpaceEvent.Raise(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.SOURCE_INFO_CHANGE:
                        if (OnSourceChangeEvent != null)
                        {                            
                            // Subscribers receive null instead of an args object, and objParam is
                            // dropped, so handlers for this ID must not read the args they are
                            // given.
                            OnSourceChangeEvent.Invoke(this, null);
                        }
                        break;
                    case CTRL_EVENT_ID.STREAM_INFO:
                        if (OnStreamInformationEvent != null)
                        {
                            CtrlArgs e = new CtrlArgs(objParam);
                            // This case and MULTI_STREAM_INFO call the delegate directly with
                            // Invoke instead of Raise. Each handler is called in turn on the
                            // posting thread.
                            OnStreamInformationEvent.Invoke(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.MULTI_STREAM_INFO:
                        if (OnMultiStreamInformationEvent != null)
                        {
                            CtrlArgs e = new CtrlArgs(objParam);
                            OnMultiStreamInformationEvent.Invoke(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.SLAVE_INFO:
                        if (OnSlaveInfoEvent != null)
                        {
                            CtrlArgs e = new CtrlArgs(objParam);
                            // this = Sender
                            OnSlaveInfoEvent.Raise(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.REFRESH_AUDIO_IN:
                        if (OnRefreshAudioInEvent != null)
                        {
                            CtrlArgs e = new CtrlArgs(objParam);
                            // this = Sender
                            OnRefreshAudioInEvent.Raise(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.REALTIME_FPS:
                        if (OnRealTimeFPSEvent != null)
                        {
                            CtrlArgs e = new CtrlArgs(objParam);
                            // this = Sender
                            OnRealTimeFPSEvent.Raise(this, e);
                        }
                        break;
                    case CTRL_EVENT_ID.HW_TEMPERATURE:
                        if (OnRealTimeHwTemperatureEvent != null)
                        {
                            // The temperature value arrives only as the untyped payload in
                            // CtrlArgs. Nothing here checks its type or range.
                            CtrlArgs e = new CtrlArgs(objParam);							
							// this = Sender
							OnRealTimeHwTemperatureEvent.Raise(this, e);                          
                        }
                        break;
                    // An ID with no case reaches this default and is ignored, with only the enter
                    // and exit log lines to show that it was posted.
                    default:
                        break;
                }

                CAVerDebug.Log("+ thread PostEvent -");
            }

            // This exit line is logged for every ID, including GRAPH_READY, whose handlers may
            // still be pending on their background thread.
            CAVerDebug.Log("-");
        }
    }
}
