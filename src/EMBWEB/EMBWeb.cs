/*
 * Hosts off-screen Chromium browsers through CefGlue. WebResource loads and initializes the CEF
 * runtime on its own dispatcher thread, creates a windowless browser on the CEF UI thread, and
 * then relays resize, mouse, keyboard, zoom, visibility, merge and CSS changes to the
 * BrowserClient's render handler or to tasks posted to the CEF UI thread. BrowserTask wraps an
 * Action as a CefTask for that posting, and browserLock serializes creation, closing and shutdown.
 * InitWebWindow must run before the Send/Update calls; the catching ones just return false until
 * the client exists. Teardown is CloseBrowser (or StopWeb) and then StopRuntime; WEBTOOL supplies
 * the shared settings, OAUTHWeb starts a separate windowed runtime, and the delegates type the
 * handler callbacks.
 */
using System;
using System.Threading;
using System.Linq;
using System.Text;
using Xilium.CefGlue;

namespace Controllayer.EMBWEB
{
    public class WebResource
    {
        private BrowserAPP app;
        private Thread StartThread;
        private CefMainArgs mainArgs;
        private CefWindowInfo cwInfo;
        private CefSettings cefSetting;
        private CefBrowserSettings cefBrowserSetting;
        /// <summary>
        /// Owns the load, display, render and life-span handlers; nearly every public call reaches
        /// the browser through its RenderHandler, and UninitClient sets it back to null once the
        /// browser has closed.
        /// </summary>
        private BrowserClient browserClient;
        /// <summary>
        /// Creation parameters read by CreateWeb (ID, rectangle, initial size, hidden flag, FPS,
        /// URL) and by OnLoadEnd (auto-resize flag and zoom percent).
        /// </summary>
        public WebInfo wInfo;
        private string m_CSSCustomSetting = "";
        /// <summary>
        /// The setter ignores an unchanged value; otherwise, when a browser already exists, it
        /// reinjects the stylesheet into the main frame at once, and before that the value is only
        /// stored and applied by OnLoadEnd.
        /// </summary>
        private string CSSCustomSetting{
            get{
                return m_CSSCustomSetting;
            }
            set{
                if(m_CSSCustomSetting==value){return;}
                m_CSSCustomSetting=value;
                if(browser!=null){
                    CefFrame fame = browser.GetMainFrame();
                    if(fame!=null){
                        ReloadCss(fame);
                    }
                }
            }
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        /// <summary>
        /// Guards runtime initialization, browser creation, closing and shutdown; Monitor locks are
        /// re-entrant, so StopWeb can hold it while CloseBrowser takes it again.
        /// </summary>
        private object browserLock = new object();
        /// <summary>
        /// Assigned on the CEF UI thread by CreateWeb and cleared by CloseBrowser, so posted tasks
        /// check it for null when they run rather than when they are posted.
        /// </summary>
        public CefBrowser browser;

        public CefBrowserHost cefhost;

        private IntPtr windowHandler = new IntPtr();

        /// <summary>
        /// Started by both constructors; it runs CEF loading, initialization and shutdown away from
        /// the calling thread.
        /// </summary>
        public SimpleDispatcher dispatcher;

        /// <summary>
        /// 是否能與主機合併
        /// </summary>
        public bool m_bCanMerge;

        /// <summary>
        /// Set when the initialization task ends, whether it succeeded or threw, so InitWebWindow's
        /// wait always returns.
        /// </summary>
        private ManualResetEventSlim CreateFinishedEvent;

        /// <summary>
        /// Created anew by each CloseBrowser call and set either by OnBeforeClose or at once when
        /// there is no browser to close.
        /// </summary>
        private ManualResetEventSlim closeFinishedEvent;

        /// <summary>
        /// Holds the last view coordinates passed to OnGetScreenPointEventHandler.
        /// </summary>
        public System.Drawing.Point CurrentPosition = new System.Drawing.Point();

        /// <summary>
        /// With no CSS given, ReloadCss falls back to its built-in stylesheet; the GRAPH_READY
        /// registration keeps the merge flag in step with device state.
        /// </summary>
        public WebResource(WebInfo _wInfo)
        {
            wInfo = _wInfo;
            dispatcher = new SimpleDispatcher();
            dispatcher.Start();
            CGraphEventManager.Singleton.RegEvent(CTRL_EVENT_ID.GRAPH_READY, OnGraphIsReady);
        }

        public WebResource(WebInfo _wInfo, string _CSS, bool bCanMerge = false)
        {
            wInfo = _wInfo;
            // The browser is still null here, so the setter only stores the value until the first
            // page load injects it.
            CSSCustomSetting = _CSS;
            dispatcher = new SimpleDispatcher();
            dispatcher.Start();
            // Stored only; CreateWeb pushes it to the render handler once the client exists.
            m_bCanMerge = bCanMerge;
            CGraphEventManager.Singleton.RegEvent(CTRL_EVENT_ID.GRAPH_READY, OnGraphIsReady);
        }

        /// <summary>
        /// Removes the GRAPH_READY handler when the object is finalized; CloseBrowser suppresses
        /// finalization for this instance.
        /// </summary>
        ~WebResource()
        {
            CGraphEventManager.Singleton.UnRegEvent(CTRL_EVENT_ID.GRAPH_READY, OnGraphIsReady);
        }

        /// <summary>
        /// Reacts only to the device whose display name contains the fixed identifier below:
        /// merging is allowed unless the new state is SLAVE_RECORDING or VIRTUAL_RECORDING, and the
        /// render handler is updated only when that answer changes. For example, moving into
        /// VIRTUAL_RECORDING while m_bCanMerge is true makes it false and pushes false.
        /// </summary>
        private void OnGraphIsReady(object sender, EventArgs e)
        {
            InfoTracker.CAVerDebug.Log("+");
            // The casts assume the event carries CtrlArgs whose CtrlCode is a STATE_PARAM; any
            // other payload throws here.
            CtrlArgs args = (CtrlArgs)e;
            STATE_PARAM Data1_Param = (STATE_PARAM)args.CtrlCode;

            string DeviceName = Data1_Param.strDisplayName;
            DeviceState eNowDeviceState = Data1_Param.eNowState;
            DeviceState ePreDeviceState = Data1_Param.ePreState;

            if (Data1_Param.strDisplayName.Contains("680D5FEE-EA3B-4D5C-A668-4180FCBB510A"))
            {
                bool CanMergeValue = (eNowDeviceState != DeviceState.SLAVE_RECORDING && eNowDeviceState != DeviceState.VIRTUAL_RECORDING) ? true : false;
                if (m_bCanMerge != CanMergeValue)
                {
                    m_bCanMerge = CanMergeValue;
                    // Returns false quietly if the client does not exist yet; the field keeps the
                    // value and CreateWeb applies it later.
                    SetCanMergeValue(m_bCanMerge);
                }
            }
            InfoTracker.CAVerDebug.Log("ePreDeviceState = {0}, eNowDeviceState = {1}", ePreDeviceState, eNowDeviceState);
            InfoTracker.CAVerDebug.Log("-");
        }


        #region thread
        /// <summary>
        /// 建立Web畫面
        /// </summary>
        /// <returns></returns>
        public bool InitWebWindow()
        {
            // Blocks the caller until the dispatcher task has loaded and initialized CEF and
            // posted browser creation. It returns true even if that task failed, since the task's
            // exceptions only set the event; false comes solely from exceptions on this thread.
            try
            {
                CreateFinishedEvent = new ManualResetEventSlim(false);
                if (dispatcher == null)
                {
                    dispatcher = new SimpleDispatcher();
                    InfoTracker.CAVerDebug.Log("[WebCreate] dispatch is null");
                }
                dispatcher.PostTask(() =>
                {
                    try
                    {
                        Thread.Sleep(500);
                        lock (browserLock)
                        {
                            CefRuntime.Load();
                            mainArgs = new CefMainArgs(new string[0]);
                            app = new BrowserAPP(30);
                            WEBTOOL.setCefsetting(ref cefSetting);
                            try
                            {
                                // A second instance in the same process reaches this after the
                                // runtime is already initialized; the empty catch lets it continue
                                // to create its own browser.
                                CefRuntime.Initialize(mainArgs, cefSetting, app, IntPtr.Zero);
                            }
                            catch (Exception)
                            {
                                // error will be thrown if multiple app is used in different thread
                                // because we are not going to execute different app here.. we can ignore
                            }
                            // In the main browser process CEF returns immediately here, so
                            // execution continues to browser creation.
                            CefRuntime.ExecuteProcess(mainArgs, app, IntPtr.Zero);
                            // This only posts creation to the CEF UI thread, so the browser may
                            // not exist yet when the event below is set.
                            CreateWeb(wInfo);
                            InfoTracker.CAVerDebug.Log("[WebCreate] create finished");
                            // WEBTOOL.setCefsetting always turns the multi-threaded loop on, so
                            // this branch is skipped and the event is set right after posting.
                            if (!cefSetting.MultiThreadedMessageLoop)
                            {
                                // Run the CEF message loop. This function will block until the application
                                // recieves a WM_QUIT message or QuitMessageLoop is called.
                                CefRuntime.RunMessageLoop();
                            }
                            CreateFinishedEvent.Set();
                        }
                    }
                    catch (Exception)
                    {
                        CreateFinishedEvent.Set();
                    }
                });
                CreateFinishedEvent.Wait();
                // Runs right after the wait, when the posted creation may still be pending; its
                // result is ignored.
                ForceToRefreshInfo();
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public bool StopWeb()
        {
            try
            {
                lock (browserLock)
                {
                    // Closes forcibly, so page unload handlers cannot cancel the close.
                    CloseBrowser(true);
                }
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Posts a loop quit (a no-op under the multi-threaded loop), then queues Shutdown on the
        /// dispatcher thread so it runs outside any CEF task, as the comment below requires. True
        /// means both were queued, not that shutdown finished.
        /// </summary>
        public bool StopRuntime()
        {
            try
            {
                lock (browserLock)
                {
                    CefRuntime.PostTask(CefThreadId.UI, BrowserTask.Create(() =>
                    {
                        if (!cefSetting.MultiThreadedMessageLoop)
                        {
                            // Quit the CEF message loop that was started by calling CefRuntime.RunMessageLoop.
                            CefRuntime.QuitMessageLoop();
                        }
                    }));

                    // Call as close to normal application exit as possible to free CEF resources. This function should
                    // be called on the main application thread to shut down CEF before the application exits.
                    // Because the Chromium message loop is not re-entrant, you must call this function outside of other
                    // CEF functions. For example, do not call Shutdown() from a CefTask executed using
                    // CefRuntime.PostTask.
                    if (dispatcher == null)
                    {
                        dispatcher = new SimpleDispatcher();
                    }
                    dispatcher.PostTask(() =>
                    {
                        try
                        {
                            CefRuntime.ClearSchemeHandlerFactories();
                            CefRuntime.Shutdown();
                        }
                        catch
                        {
                        }
                    });
                }
                return true;
            }
            catch
            {
            }
            return false;
        }


        /// <summary>
        /// Detaches every handler so the client stops calling back into this instance; a null
        /// client throws here, which StopWeb turns into false.
        /// </summary>
        private void UninitClient()
        {
            browserClient.LoadHandler = null;
            browserClient.DisplayHandler = null;
            browserClient.RenderHandler = null;
            browserClient.LifeSpanHandler = null;
            browserClient = null;
        }



        /// <summary>
        /// Called through the life-span handler when CEF is about to destroy the browser; it stops
        /// the resize loop so nothing calls updateResolution on the dying browser, then releases
        /// CloseBrowser's wait.
        /// </summary>
        private void OnBeforeClose(CefBrowser browser)
        {
            if (thdWasResizeLoop != null && thdWasResizeLoop.IsAlive)
            {
                thdWasResizeLoop.Abort();
            }
            browserClient.LifeSpanHandler = null;
            closeFinishedEvent.Set();
        }

        /// <summary>
        /// Must not be called on the CEF UI thread: it waits, holding browserLock, for a task that
        /// runs on that thread. The event is created before posting so the callback always has
        /// something to set.
        /// </summary>
        public void CloseBrowser(bool isForcingClose)
        {
            closeFinishedEvent = new ManualResetEventSlim(false);
            lock (browserLock)
            {
                CefRuntime.PostTask(CefThreadId.UI, BrowserTask.Create(() =>
                {
                    if (browser != null)
                    {
                        // Hooked just before closing so that only this close releases the wait.
                        browserClient.LifeSpanHandler.OnBeforeCloseEvent = OnBeforeClose;
                        browser.GetHost().CloseBrowser(isForcingClose);
                        if (browser != null)
                        {
                            browser.Dispose();
                        }
                    }
                    else
                    {
                        // Nothing to close, so the wait is released at once.
                        closeFinishedEvent.Set();
                    }
                }));
                closeFinishedEvent.Wait();
                UninitClient();
                // Later posted tasks see null and skip their browser work.
                browser = null;
            }
            closeFinishedEvent = null;
            // Suppresses finalization, so ~WebResource does not run for this instance after a
            // close.
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Builds the client and the windowless browser on the CEF UI thread and returns true as
        /// soon as the task is posted; failures inside the task are swallowed and leave browser
        /// null. The parameter shadows the field of the same name.
        /// </summary>
        public bool CreateWeb(WebInfo wInfo)
        {
            try
            {
                lock (browserLock)
                {
                    CefRuntime.PostTask(CefThreadId.UI, BrowserTask.Create(() =>
                    {
                        try
                        {
                            browserClient = new BrowserClient(wInfo.unCurrentID, wInfo.rRect, wInfo.dInitWidth, wInfo.dInitHeight, wInfo.bIsHidden);
                            WEBTOOL.setBroswerSetting(ref cefBrowserSetting, wInfo.nFPS);
                            cwInfo = CefWindowInfo.Create();
                            WEBTOOL.setCefInfo(ref cwInfo);
                            // Wired before CreateBrowserSync so the first load end and the
                            // after-created callback reach this instance.
                            browserClient.LoadHandler.OnLoadEndEvent = OnLoadEnd;
                            browserClient.LifeSpanHandler.AfterCreatedEvent = OnAfterCreated;
                            // Applies the flag stored by the constructor or OnGraphIsReady now
                            // that a render handler exists.
                            SetCanMergeValue(m_bCanMerge);
                            // Each browser gets its own request context created from default
                            // settings.
                            browser = CefBrowserHost.CreateBrowserSync(cwInfo, browserClient, cefBrowserSetting, wInfo.strURL, CefRequestContext.CreateContext(new CefRequestContextSettings(), null));
                            cefhost = browser.GetHost();
                        }
                        catch (Exception)
                        {
                            // error will be thrown if multiple app is used in different thread
                            // because we are not going to execute different app here.. we can ignore
                        }
                    }));
                }
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Reads the window size the render handler last tracked; returns false before the client
        /// exists.
        /// </summary>
        public bool GetCurrentSize(ref int nWidth, ref int nHeight)
        {
            try
            {
                nWidth = browserClient.RenderHandler.nWindowWidth;
                nHeight = browserClient.RenderHandler.nWindowHeight;
                return true;
            }
            catch
            {
            }
            return false;
        }

        public bool SetCanMergeValue(bool bCanMerge)
        {
            try
            {
                browserClient.RenderHandler.bCanMerge = bCanMerge;
                return true;
            }
            catch
            {
            }
            return false;
        }


        /// <summary>
        /// Starts the resize polling thread once CEF reports the browser as created.
        /// </summary>
        public void OnAfterCreated(CefBrowser browser)
        {
            RunResize();
        }

        #endregion thread

        #region CallEvent
        public bool SendResizeEvent()
        {
            try
            {
                // The assignment expression evaluates to true, so this returns true whenever the
                // client exists; the render handler reads the flag.
                return browserClient.RenderHandler.bIsUpdate = true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// The render handler interprets the event type codes and click count against the current
        /// browser.
        /// </summary>
        public bool SendMouseEvent(double x, double y, int clickCount, int type, object obj = null)
        {
            try
            {
                return browserClient.RenderHandler.UpdateBrowserOnPaint(browser, x, y, clickCount, type, obj);
            }
            catch
            {
            }
            return false;
        }

        public bool SendKeyBoardEvent(object arg, WebKeyInType eWebKeyInType)
        {
            try
            {
                return browserClient.RenderHandler.OnSendKeyInEvent(browser, arg, eWebKeyInType);
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Converts a zoom percentage to a CEF zoom level, truncated and clamped to the range -4 to
        /// 16. Below 100 the ratio is inverted and negated: 50 gives 100/0.5 = 200, then -200, then
        /// -2; 80 gives -125, then -1.25. 100 becomes 0, 150 becomes 1.5, 400 becomes 4, and 20
        /// gives -5, clamped to -4.
        /// </summary>
        public void OnZoomWeb(double ZoomSize)
        {
            if (ZoomSize < 100)
            {
                ZoomSize = ((100 / (ZoomSize / 100)) * -1);
            }
            if (ZoomSize == 100)
                ZoomSize = 0;
            // The cast applies before the division, so fractional percentages are truncated: 33.3
            // gives -300.3, then -300, then -3.
            ZoomSize = (int)ZoomSize / 100d;
            if (ZoomSize > 16)
                ZoomSize = 16;
            if (ZoomSize < -4)
                ZoomSize = -4;

            // Posted so SetZoomLevel runs on the CEF UI thread; the browser is checked when the
            // task runs.
            CefRuntime.PostTask(CefThreadId.UI, BrowserTask.Create(() =>
            {
                try
                {
                    if (browser != null && browser.GetHost() != null)
                    {
                        browser.GetHost().SetZoomLevel(ZoomSize);
                    }
                }
                catch
                {
                }
            }));
        }

        /// <summary>
        /// In auto mode ChangeResizeMode resets zoom to 100 and requests a resolution update;
        /// otherwise the configured zoom is applied. CSS is reinjected on every load because a
        /// navigation discards the link added earlier.
        /// </summary>
        public void OnLoadEnd(CefBrowser browser, CefFrame frame, int httpStatusCode)
        {
            ChangeResizeMode(wInfo.bIsAutoResize);
            if (!wInfo.bIsAutoResize)
            {
                OnZoomWeb(wInfo.dWebZoomLevel);
            }
            if (frame != null)
            {
                ReloadCss(frame);
            }
        }
        /// <summary>
        /// Uses the built-in stylesheet when no custom CSS is set, encodes the CSS as a base64 data
        /// URL and appends a link element to the page head through JavaScript. Base64 keeps quotes
        /// in the CSS from breaking the single-quoted script string, and each call adds one more
        /// link.
        /// </summary>
        private void ReloadCss(CefFrame frame)
        {
            string CSS_url = "";
            if (string.IsNullOrEmpty(CSSCustomSetting))
            {
                CSS_url = "background-color: rgba(255, 255, 255, 0);"
                + "\r\nbody {"
                + "\r\n  background-color: rgba(255, 255, 255, 1);"
                + "\r\n  margin: 0px auto;"
                + "\r\n  overflow: auto;"
                + "\r\n}\r\n";
            }
            else
            {
                CSS_url = CSSCustomSetting;
            }


            // Sub-frames are ignored; only the main frame receives the stylesheet.
            if (frame.IsMain)
            {
                string CSSURL = "data:text/css;charset=utf-8;base64,";
                CSSURL += Convert.ToBase64String(Encoding.UTF8.GetBytes(CSS_url));
                string JSCustom =
                    "var link = document.createElement('link');" +
                        "link.setAttribute('rel', 'stylesheet');" +
                        "link.setAttribute('type', 'text/css');" +
                        "link.setAttribute('href', '{0}');" +
                        "document.getElementsByTagName('head')[0].appendChild(link);";
                frame.ExecuteJavaScript(string.Format(JSCustom, CSSURL), null, 0);
            }
        }
        /// <summary>
        /// Records the view coordinates only; the screen coordinates are left unchanged.
        /// </summary>
        public void OnGetScreenPointEventHandler(CefBrowser browser, int viewX, int viewY, ref int screenX, ref int screenY)
        {
            CurrentPosition.X = viewX;
            CurrentPosition.Y = viewY;
        }


        #region experiements

        public bool UpdateRECTLocation(System.Drawing.Rectangle rRect)
        {
            try
            {
                browserClient.RenderHandler.UpdateRect(rRect, browser);
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Background thread that polls ResizeTime; started by RunResize, stopped by OnBeforeClose,
        /// UpdateIsEnable(false) or a later RunResize.
        /// </summary>
        private Thread thdWasResizeLoop;

        /// <summary>
        /// Number of pending resolution requests; any nonzero value is coalesced into one update
        /// when the loop next polls.
        /// </summary>
        private int ResizeTime = 0;

        /// <summary>
        /// Starts the loop if it is not running, then counts one request; three calls within one
        /// 200 ms pause, for example, leave ResizeTime at 3 and produce a single updateResolution
        /// call.
        /// </summary>
        public bool UpdateResolution()
        {
            try
            {
                if (thdWasResizeLoop == null || !thdWasResizeLoop.IsAlive)
                {
                    RunResize();
                }
                ResizeTime++;
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Replaces any running loop with a fresh one that checks every 200 ms and pauses another
        /// 200 ms after each update, so updates are at least 400 ms apart.
        /// </summary>
        public void RunResize()
        {
            if (thdWasResizeLoop != null && thdWasResizeLoop.IsAlive)
            {
                thdWasResizeLoop.Abort();
                thdWasResizeLoop = null;
            }
            thdWasResizeLoop = new Thread(new ThreadStart(() =>
            {
                while (true)
                {
                    if (ResizeTime > 0 && browserClient!=null && browserClient.RenderHandler != null)
                    {
                        ResizeTime = 0;
                        browserClient.RenderHandler.updateResolution(browser);
                        InfoTracker.CAVerDebug.Log("onPaint number of command:{0}", ResizeTime);
                        Thread.Sleep(200);
                    }
                    Thread.Sleep(200);
                }
            }));
            // As a background thread it does not keep the process alive on exit.
            thdWasResizeLoop.IsBackground = true;
            thdWasResizeLoop.Start();
        }
        /// <summary>
        /// Disabling also stops the resize loop; enabling does not restart it, which waits for the
        /// next UpdateResolution, ChangeResizeMode(true) or browser creation.
        /// </summary>
        public bool UpdateIsEnable(bool bisEnable)
        {
            try
            {
                if (!bisEnable)
                {
                    browserClient.RenderHandler.UpdateEnableValue(bisEnable);
                    if (thdWasResizeLoop != null && thdWasResizeLoop.IsAlive)
                    {
                        thdWasResizeLoop.Abort();
                    }
                    thdWasResizeLoop = null;
                }
                browserClient.RenderHandler.UpdateEnableValue(bisEnable);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public bool UpdateWebVisibility(bool bIsHidden)
        {
            try
            {
                browserClient.RenderHandler.UpdateWebVisibility(bIsHidden);
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Turning auto mode on resets the zoom to 100 percent, which OnZoomWeb maps to level 0,
        /// and requests a resolution update.
        /// </summary>
        public bool ChangeResizeMode(bool bisAuto)
        {
            try
            {
                browserClient.RenderHandler.bIsAutoMode = bisAuto;
                if (bisAuto)
                {
                    OnZoomWeb(100);
                    UpdateResolution();
                }
                return true;
            }
            catch
            {
            }
            return false;
        }

        public bool ForceToRefreshInfo()
        {
            try
            {
                browserClient.RenderHandler.ForceToRefreshInfo(browser);
                return true;
            }
            catch
            {
            }
            return false;
        }

        public bool DragAndMoveMode(bool bisMoveing)
        {
            try
            {
                browserClient.RenderHandler.bIsMovingAction = bisMoveing;
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Unlike the other calls this has no catch, so it throws before the client exists.
        /// </summary>
        public double[] GetNewWidthHeight()
        {
            return browserClient.RenderHandler.GetCurrentWH();
        }

        /// <summary>
        /// Goes through the property setter, so a new value is injected immediately when a browser
        /// exists and an unchanged value does nothing.
        /// </summary>
        public bool SetCSS(string SetCSS)
        {
            try
            {
                CSSCustomSetting = SetCSS;
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// The out value is empty if reading fails.
        /// </summary>
        public bool GetCSS(out string CSS)
        {
            CSS = "";
            try
            {
                CSS = CSSCustomSetting;
                return true;
            }
            catch
            {
            }
            return false;
        }
        #endregion experiements

        /// <summary>
        /// Adapts an Action to CefTask so CefRuntime.PostTask can run it on a chosen CEF thread.
        /// </summary>
        internal class BrowserTask : CefTask
        {
            private Action task;

            public static CefTask Create(Action task)
            {
                return new BrowserTask(task);
            }

            private BrowserTask(Action task)
            {
                this.task = task;
            }

            protected override void Execute()
            {
                task();
            }
        }
        #endregion CallEvent
    }
    /// <summary>
    /// Settings shared by WebResource; each method replaces the ref argument entirely.
    /// </summary>
    public static class WEBTOOL
    {
        public static void setCefInfo(ref CefWindowInfo info)
        {
            // Windowless with no parent window, with transparent painting enabled.
            info.SetAsWindowless(IntPtr.Zero, true);
            info.WindowlessRenderingEnabled = true;
        }
        /// <summary>
        /// Converts the assembly's CodeBase URI to a local path and expects the browser subprocess
        /// executable in the same directory. The multi-threaded message loop set here is why
        /// InitWebWindow skips RunMessageLoop and StopRuntime skips QuitMessageLoop.
        /// </summary>
        public static void setCefsetting(ref CefSettings setting)
        {
            string uriAsString = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
            var uri = new UriBuilder(uriAsString);
            var baseUrl = Uri.UnescapeDataString(uri.Path);
            var subprocessPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(baseUrl), "CefSharp.BrowserSubprocess.exe");
            setting = new CefSettings()
            {
                BrowserSubprocessPath = subprocessPath,
                MultiThreadedMessageLoop = true,
                NoSandbox = true,
                LogSeverity = CefLogSeverity.Disable,
                SingleProcess = false,
                WindowlessRenderingEnabled = true
            };
        }
        /// <summary>
        /// nFPS becomes the windowless frame rate; CreateWeb passes wInfo.nFPS, and 60 applies only
        /// when it is omitted.
        /// </summary>
        public static void setBroswerSetting(ref CefBrowserSettings setting, int nFPS=60)
        {
            setting = new CefBrowserSettings()
            {
                ApplicationCache = CefState.Enabled,
                WindowlessFrameRate = nFPS,
            };
        }
    }

    /// <summary>
    /// oauth step is very different from controller ui
    /// so another browser is used to open a setting UI
    /// </summary>
    public class OAUTHWeb
    {
        #region Test
        /// <summary>
        /// Kept so the polling thread and StopRuntime can read the loop mode chosen in startWeb.
        /// </summary>
        private CefSettings cefSetting;
        private object browserLock = new object();
        public SimpleDispatcher dispatcher;

        /// <summary>
        /// Polling thread started by startWeb and aborted by StopWeb.
        /// </summary>
        private Thread th;

        #endregion Test
        /// <summary>
        /// Starts a separate, windowed CEF runtime: load the library, run ExecuteProcess,
        /// initialize, post one browser creation to the UI thread, then start the polling thread.
        /// Exceptions from Initialize reach the caller here.
        /// </summary>
        public bool startWeb(IntPtr windowsSandboxInfo)
        {
            #region try to make win 7
            try
            {
                // A missing native library is ignored at this step; the CEF calls that follow then
                // throw to the caller.
                CefRuntime.Load();
            }
            catch (System.DllNotFoundException)
            {
            }
            #endregion try to make win 7
            CefMainArgs mainArgs = new CefMainArgs(new string[0]);
            OauthAPP app =  new OauthAPP();
            // Runs before Initialize, as CEF requires in the browser process; the sandbox pointer
            // is passed to both calls.
            CefRuntime.ExecuteProcess(mainArgs, app, windowsSandboxInfo);

            string uriAsString = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
            var uri = new UriBuilder(uriAsString);
            var baseUrl = Uri.UnescapeDataString(uri.Path);
            var subprocessPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(baseUrl), "CefSharp.BrowserSubprocess.exe");
            cefSetting = new CefSettings()
            {
                BrowserSubprocessPath = subprocessPath,
                SingleProcess = false,
                MultiThreadedMessageLoop = true,
                WindowlessRenderingEnabled = false
            };

            CefRuntime.Initialize(mainArgs, cefSetting, app, windowsSandboxInfo);

            #region test

            CefRuntime.PostTask(CefThreadId.UI, BrowserTask.Create(() =>
            {
                CefWindowInfo info = CefWindowInfo.Create();
                CefBrowserSettings setting = new CefBrowserSettings()
                {
                    ApplicationCache = CefState.Enabled,
                };
                string url = "www.Google.com";
                // The created browser is kept in no field, so nothing in this class closes it
                // directly.
                CefBrowser _browser = CefBrowserHost.CreateBrowserSync(info, new BrowserClient(), setting, url, CefRequestContext.CreateContext(new CefRequestContextSettings(), null));
            }));
            #endregion test


            // With MultiThreadedMessageLoop set to true above, DoMessageLoopWork is never called
            // and each pass only sleeps 30 ms.
            th = new Thread(new ThreadStart(() =>
            {
                while (true)
                {
                    if (!cefSetting.MultiThreadedMessageLoop)
                    {
                        CefRuntime.DoMessageLoopWork();
                    }
                    Thread.Sleep(30);
                }
            }));
            th.IsBackground = true;
            th.Start();

            return true;
        }

        /// <summary>
        /// StopRuntime takes the same lock again, which the re-entrant Monitor allows; the polling
        /// thread is aborted afterwards.
        /// </summary>
        public bool StopWeb()
        {
            try
            {
                lock (browserLock)
                {
                    StopRuntime();
                    if (th != null && th.IsAlive)
                    {
                        th.Abort();
                        th = null;
                    }

                }
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Same sequence as WebResource.StopRuntime: post a loop quit, then queue Shutdown on the
        /// dispatcher thread outside any CEF task.
        /// </summary>
        public bool StopRuntime()
        {
            try
            {
                lock (browserLock)
                {
                    CefRuntime.PostTask(CefThreadId.UI, BrowserTask.Create(() =>
                    {
                        if (!cefSetting.MultiThreadedMessageLoop)
                        {
                            // Quit the CEF message loop that was started by calling CefRuntime.RunMessageLoop.
                            CefRuntime.QuitMessageLoop();
                        }
                    }));

                    // Call as close to normal application exit as possible to free CEF resources. This function should
                    // be called on the main application thread to shut down CEF before the application exits.
                    // Because the Chromium message loop is not re-entrant, you must call this function outside of other
                    // CEF functions. For example, do not call Shutdown() from a CefTask executed using
                    // CefRuntime.PostTask.
                    if (dispatcher == null)
                    {
                        dispatcher = new SimpleDispatcher();
                    }
                    dispatcher.PostTask(() =>
                    {
                        try
                        {
                            CefRuntime.ClearSchemeHandlerFactories();
                            CefRuntime.Shutdown();
                        }
                        catch
                        {
                        }
                    });
                }
                return true;
            }
            catch
            {
            }
            return false;
        }



        /// <summary>
        /// Same adapter as WebResource.BrowserTask, for tasks this class posts.
        /// </summary>
        internal class BrowserTask : CefTask
        {
            private Action task;

            public static CefTask Create(Action task)
            {
                return new BrowserTask(task);
            }

            private BrowserTask(Action task)
            {
                this.task = task;
            }

            protected override void Execute()
            {
                task();
            }
        }
    }

    /// <summary>
    /// WebResource.OnAfterCreated matches this signature and is assigned to the life-span handler's
    /// AfterCreatedEvent.
    /// </summary>
    public delegate void AfterCreatedEventHandler(CefBrowser browser);
    public delegate bool DoCloseEventHandler(CefBrowser browser);
    /// <summary>
    /// WebResource.OnBeforeClose matches this signature and is hooked by CloseBrowser just before
    /// closing.
    /// </summary>
    public delegate void OnBeforeCloseEventHandler(CefBrowser browser);
    public delegate bool OnBeforePOPEventHandler(CefBrowser browser);
    /// <summary>
    /// WebResource.OnGetScreenPointEventHandler matches this signature and only records the view
    /// coordinates.
    /// </summary>
    public delegate void OnGetScreenPointEventHandler(CefBrowser browser, int viewX, int viewY, ref int screenX, ref int screenY);
    /// <summary>
    /// WebResource.OnLoadEnd matches this signature; CreateWeb wires it to the load handler.
    /// </summary>
    public delegate void OnLoadEndEventHandler(CefBrowser browser, CefFrame frame, int httpStatusCode);
}
