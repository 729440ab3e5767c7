/*
 * Wraps one off-screen Chromium browser that renders a web page into a video stream entry
 * (objInfo) for mixing. The static InitSetting initializes Cef for the whole process and is meant
 * to run before any instance creates a browser. The constructor builds the handler objects and
 * starts a SimpleDispatcher, and InitWebWindow then creates the browser on that dispatcher and
 * blocks until creation ends. Page-load callbacks apply the resize mode, the zoom and an injected
 * stylesheet, while a background loop pushes pending resolution changes to the render handler.
 * browserLock serializes creation and teardown of browserClient.
 */
using CefSharp;
using CefSharp.OffScreen;
using GraphManagerLib;
using InfoTracker;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows;


namespace Controllayer.EMBWEB.CefSharp
{
    public class CefSharpControl
    {
        private AV_VIDEO_STREAM objInfoPop = new AV_VIDEO_STREAM();
        /// <summary>
        /// Signaled by the dispatcher task whether creation succeeds or throws, so the Wait in
        /// InitWebWindow always gets released.
        /// </summary>
        private ManualResetEventSlim CreateFinishedEvent;
        private uint unID;
        private System.Drawing.Rectangle rRect;
        private long reftime;
        /// <summary>
        /// Defaults only; CreateClinet overwrites both with the requested size rounded down to a
        /// multiple of 16.
        /// </summary>
        private double dOrginalWidth = 640;
        private double dOrginalHeoght = 360;
        /// <summary>
        /// Holds the mix rectangle that CreateClinet computed.
        /// </summary>
        private AV_RECT preRect = new AV_RECT();
        private object browserLock = new object();
        public global::CefSharp.OffScreen.ChromiumWebBrowser browserClient;
        public AV_VIDEO_STREAM objInfo = new AV_VIDEO_STREAM();
        public AV_VIDEO_STREAM objPreInfo = new AV_VIDEO_STREAM();
        public WebInfo wInfo;
        public SimpleDispatcher dispatcher;
        private string m_CSSCustomSetting = "";
        /// <summary>
        /// Set only inside BrowserInitialized; the resize loop skips its work until this is true.
        /// </summary>
        private bool m_bIsBrowserClientInitialed = false;

        /// <summary>
        /// Mirrored into RenderHandler.bCanMerge by SetCanMergeValue, and updated on device state
        /// changes.
        /// </summary>
        public bool m_bCanMerge = false;

        public static bool InitSetting(int nMaxFps, CultureInfo info)
        {
            bool resultStatus = false;
            try
            {
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                var uriBuilder = new UriBuilder(codeBase);
                var path = Uri.UnescapeDataString(uriBuilder.Path);

                var dir = System.IO.Path.GetDirectoryName(path);
                // The subprocess is expected beside this assembly; the CodeBase URI is unescaped
                // first so characters such as %20 become real path characters.
                string subExe = System.IO.Path.Combine(dir, "CefSharp.BrowserSubprocess.exe");

                nMaxFps = Math.Min(Math.Max(nMaxFps, 5), 120);

                var setting = new global::CefSharp.OffScreen.CefSettings();

                //Add CLI arguments via the CefSettings.CefCommandLineArgs Dictionary.
                setting.CefCommandLineArgs.Add("enable-gpu", "1");

                //Off-Screen rendering mode
                setting.LogSeverity = LogSeverity.Disable;
                setting.MultiThreadedMessageLoop = true; // Off-Screen rendering mode
                setting.WindowlessRenderingEnabled = true; // Off-Screen rendering mode
                setting.BrowserSubprocessPath = subExe; // It have to assign exe at root path in bin folder.但在log.txt只會有log.要再從Application Log 裏看error
                // With no culture given, both the locale and the accept-language list fall back to
                // en-US.
                setting.Locale = (info != null) ? info.Name : "en-US";
                setting.AcceptLanguageList = (info != null) ? info.Name : "en-US";

                // Any exception from Cef.Initialize skips the next line and leaves the result
                // false.
                global::CefSharp.Cef.Initialize(setting);
                resultStatus = true;
            }
            catch (Exception) { }
            return resultStatus;
        }

        public CefSharpControl(
            WebInfo _wInfo,
            string _CSS,
            bool bCanMerge = false

            )
        {
            // For OffScreen +++
            wInfo = _wInfo;           
            CSSCustomSetting = _CSS;
            dispatcher = new SimpleDispatcher();
            dispatcher.Start();
            m_bCanMerge = bCanMerge;
            //OffScreen End
            LifeSpanHandler = new CefLifeSpanHandler();
            // The render handler gets the initial size, stream id, rectangle and hidden flag
            // before any browser exists, so CreateClinet can attach it directly.
            RenderHandler = new CefRender(_wInfo.dInitWidth, _wInfo.dInitHeight, _wInfo.unCurrentID, _wInfo.rRect, _wInfo.bIsHidden);
            Load = new CefLoad();
            // Device state changes reach OnGraphIsReady, which can flip the merge flag at any time
            // after construction.
            CGraphEventManager.Singleton.RegEvent(CTRL_EVENT_ID.GRAPH_READY, OnGraphIsReady);
        }
        
        /// <summary>
        /// Blocks the caller until the dispatcher task has tried to create the client, then
        /// refreshes the render info; it returns true once the wait ends, whatever CreateClinet
        /// returned.
        /// </summary>
        public bool InitWebWindow()
        {
            try
            {
                CreateFinishedEvent = new ManualResetEventSlim(false);

                // Creates a dispatcher if none exists, without calling Start on it.
                if (dispatcher == null)
                {
                    dispatcher = new SimpleDispatcher();
                    CAVerDebug.Log("[WebCreate] dispatch is null");    
                }

                dispatcher.PostTask(() =>
                {
                    try
                    {
                        // Waits half a second on the dispatcher thread before creating the
                        // browser.
                        Thread.Sleep(500);
                        lock (browserLock)
                        {
                            CreateClinet(wInfo);
                            CreateFinishedEvent.Set(); // If you don't, Cef will be crashed. 
                        }
                    }
                    catch (Exception)
                    {
                        // Signals on failure too, so the Wait below cannot block forever.
                        CreateFinishedEvent.Set();
                    }
                });

                CreateFinishedEvent.Wait();
                ForceToRefreshInfo();
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        private CefRender RenderHandler { get; set; }
        private CefLifeSpanHandler LifeSpanHandler { get; set; }
        private CefLoad Load { get; set; }

        /// <summary>
        /// The browser starts with an empty address; the real URL is loaded only after
        /// BrowserInitialized fires, which also opens the gate for the resize loop.
        /// </summary>
        public bool CreateClinet(WebInfo wInfo)
        {
            try
            {
             
                browserClient = new ChromiumWebBrowser("", null,null, true);
                browserClient.FrameLoadEnd += this.OnFrameLoadEnd;
                browserClient.LifeSpanHandler = LifeSpanHandler;
                browserClient.RenderHandler = RenderHandler;
                browserClient.LoadHandler = Load;
                browserClient.BrowserInitialized += (sender, args) =>
                {
                    browserClient.Load(wInfo.strURL);
                    m_bIsBrowserClientInitialed = true;
                };

                // These callbacks link the handlers back here: creation starts RunResize and every
                // load end goes to OnLoadEnd.
                LifeSpanHandler.AfterCreatedEvent = OnAfterCreated;
                Load.OnLoadEndEvent = OnLoadEnd;
                SetCanMergeValue(m_bCanMerge);

                // Rounds down to a multiple of 16, for example 1080 - (1080 % 16) = 1080 - 8 =
                // 1072, while 1920 stays 1920.
                dOrginalWidth = wInfo.nWidth - (wInfo.nWidth % 16);
                dOrginalHeoght = wInfo.nHeight - (wInfo.nHeight % 16);
                unID = wInfo.unCurrentID;
                rRect = wInfo.rRect;
                // The mix position copies the requested rectangle edge for edge.
                objInfo.rcMixPosition = new AV_RECT() { lleft = rRect.Left, lbottom = rRect.Bottom, lright = rRect.Right, ltop = rRect.Top };
                // A hidden page gets transparency 100 and pixel format 2; a visible one gets 0 and
                // 3.
                objInfo.dwTransparency = (uint)(wInfo.bIsHidden ? 100 : 0);
                objInfo.bEnableMix = Convert.ToInt32(true);
                objInfo.dwStreamID = unID;
                objInfo.dwPixelFormat = (uint)(wInfo.bIsHidden ? 2 : 3);  //2:NV12  /3:BGRA(default)
                objInfo.llRefTime = reftime;
                objInfo.nColorSpace = 6;

                preRect = objInfo.rcMixPosition;
                return true;
            }
            catch (Exception) { }
            return false;
        }

        private void OnFrameLoadEnd(object sender, FrameLoadEndEventArgs frameLoadEndArgs)
        {

        }

        /// <summary>
        /// Runs once the browser exists and starts the resize loop.
        /// </summary>
        public void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {           
            RunResize();
        }
    

        /// <summary>
        /// Any exception, including a null browserClient, is swallowed and reported as false.
        /// </summary>
        public bool SendMouseEvent(double x, double y, int clickCount, int type, object obj = null)
        {
            try
            {
                return RenderHandler.UpdateBrowserOnPaint(browserClient.GetBrowser(), x, y, clickCount, type, obj);                

            }
            catch {  }
            return false;
        }

        public bool SendKeyBoardEvent(object arg , WebKeyInType eWebKeyInType)
        {
            try
            {
                return RenderHandler.OnSendKeyInEvent(browserClient.GetBrowser(), arg , eWebKeyInType);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Reads the window size last stored by the render handler; the output values stay
        /// unchanged when the read throws.
        /// </summary>
        public bool GetCurrentSize(ref int nWidth, ref int nHeight)
        {
            try
            {
                nWidth = RenderHandler.nWindowWidth;
                nHeight = RenderHandler.nWindowHeight;
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Turns a percentage into a Chromium zoom level. For example, 50 gives 100 / 0.5 = 200,
        /// negated to -200, then -2; 100 gives 0; 300 gives 3; 2000 gives 20, clamped to 16; 10
        /// gives -10, clamped to -4.
        /// </summary>
        public void OnZoomWeb(double ZoomSize)
        {
            if (ZoomSize < 100)
            {
                ZoomSize = (100.0 / (ZoomSize / 100.0)) * -1;
            }
            if (ZoomSize == 100)
            {
                ZoomSize = 0;
            }
            ZoomSize = (((int)ZoomSize) / 100.0); //tranform into integer 
            if (ZoomSize > 16) { ZoomSize = 16; }
            if (ZoomSize < -4) { ZoomSize = -4; }
            try
            {
                // The zoom is applied only when both the browser and its host exist; otherwise the
                // call does nothing.
                if (browserClient != null && browserClient.GetBrowserHost() != null)
                {
                    browserClient.GetBrowserHost().SetZoomLevel(ZoomSize);
                }
            }
            catch { }
        }

        /// <summary>
        /// Expects e to be a CtrlArgs whose CtrlCode is a STATE_PARAM; the casts throw for any
        /// other payload.
        /// </summary>
        private void OnGraphIsReady(object sender, EventArgs e)
        {
            CAVerDebug.Log("+");
            CtrlArgs args = (CtrlArgs)e;
            STATE_PARAM param = (STATE_PARAM)args.CtrlCode;
            string strDevice = param.strDisplayName;
            DeviceState eNowDeviceState = param.eNowState;
            DeviceState ePreDeviceState = param.ePreState;

            // the device is EMB 
            if (param.strDisplayName.Contains(@"680D5FEE-EA3B-4D5C-A668-4180FCBB510A"))
            {
                bool bCanMerge = (eNowDeviceState == DeviceState.BLANK_STATE || eNowDeviceState == DeviceState.NO_SIGNAL_STATE) ? false : true;
                if ( (m_bCanMerge != bCanMerge) )
                {
                    m_bCanMerge = bCanMerge;
                    SetCanMergeValue(m_bCanMerge);
                }
            }

           

            CAVerDebug.Log("ePreDeviceState = {0}, eNowDeviceState = {1}", ePreDeviceState, eNowDeviceState);
            CAVerDebug.Log("-");

        }

        /// <summary>
        /// Only sets the flag on the render handler; it fails only if RenderHandler is null.
        /// </summary>
        public bool SetCanMergeValue(bool bCanMerge)
        {
            try
            {
                RenderHandler.bCanMerge = bCanMerge;
                return true;
            }
            catch { }
            return false;
        }

        // To check which frame are loaded. The frame are loaded, and reload Css. 
        private void ReloadCss(IFrame frame)
        {
            // For the first time to display background, when load web page. Or it disappear.  background-color: rgba(255, 255, 255, 0); For cefsharp off screen can't see anything. Only receive CSS data. 
            // reload style
            string Css = ""; // Customer Css
            // An empty custom setting selects this built-in stylesheet; any non-empty value
            // replaces it entirely.
            if (string.IsNullOrEmpty(CSSCustomSetting)) {  Css = "background-color: rgba(255, 255, 255, 0);\r\nbody {\r\n  background-color: rgba(255, 255, 255, 1);\r\n  margin: 0px auto;\r\n  overflow: auto;\r\n}\r\n"; }
            else { Css = CSSCustomSetting;  }            

            // Only the main frame gets the stylesheet; loads of sub-frames are ignored.
            if (frame.IsMain)
            {
                // Base64-encoding the CSS into a data URI lets it sit inside the single-quoted
                // href without escaping quotes or line breaks.
                string uri = "data:text/css;charset=utf-8;base64,"; // Assign data:text/css in front of CSS size.
                uri += Convert.ToBase64String(Encoding.UTF8.GetBytes(Css));

                // Each call appends another link element to the first head element; stylesheets
                // added earlier stay in the page.
                string code = "var link = document.createElement('link');" +
                    "link.setAttribute('rel', 'stylesheet');" +
                    "link.setAttribute('type', 'text/css');" +
                    "link.setAttribute('href', '{0}');" +
                    "document.getElementsByTagName('head')[0].appendChild(link);";

                // string.Format fills {0} with the URI; the script has no other braces, so the
                // format string stays valid.
                frame.ExecuteJavaScriptAsync(string.Format(code, uri), null);

            }
        }


        /// <summary>
        /// Fails, returning false, if called before browserClient exists, because GetBrowser then
        /// throws.
        /// </summary>
        public bool ForceToRefreshInfo()
        {
            try
            {                
                RenderHandler.ForceToRefreshInfo(browserClient.GetBrowser());
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Passes the new rectangle and the live browser to the render handler; the objInfo mix
        /// position set at creation is not touched here.
        /// </summary>
        public bool UpdateRECTLocation(Rectangle rRect)
        {
            try
            {
                RenderHandler.UpdateRect(rRect, browserClient.GetBrowser());  

                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Invoked through Load.OnLoadEndEvent for each frame that finishes loading, so the resize
        /// mode and zoom are applied again on every load.
        /// </summary>
        public void OnLoadEnd(IBrowser browser, IFrame frame, int httpStatusCode)
        {
            ChangeResizeMode(wInfo.bIsAutoResize);
            if (!wInfo.bIsAutoResize)
            {
                // The configured zoom is used only in manual mode; auto mode has already reset the
                // zoom to level 0.
                OnZoomWeb(wInfo.dWebZoomLevel);
            }
            if (frame != null) 
            {
                ReloadCss(frame);
            }
        }

        /// <summary>
        /// Auto mode resets the zoom to 100 percent (level 0) and queues a resolution update for
        /// the resize loop.
        /// </summary>
        public bool ChangeResizeMode(bool bisAuto)
        {
            try
            {
                RenderHandler.bIsAutoMode = bisAuto;
                if(bisAuto) {
                    OnZoomWeb(100);
                    UpdateResolution();
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Posts disposal to the dispatcher thread and returns right away; the lock covers only the
        /// posting, not the disposal itself.
        /// </summary>
        public bool StopRuntime()
        {
            try
            {
               
                lock (browserLock)
                {
                    if (dispatcher == null)
                    {
                        dispatcher = new SimpleDispatcher();
                    }

                    dispatcher.PostTask(() =>
                    {
                        try
                        {
                            if (browserClient != null)
                            {                                
                                browserClient.Dispose();
                                browserClient.Delete();                                
                            }
                        }
                        catch { }
                    });
                }



                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Closes the browser under browserLock, so it waits for any creation that still holds the
        /// lock.
        /// </summary>
        public bool StopWeb()
        {
            try
            {                
                lock (browserLock)
                {
                    CloseBrowser(true);
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Requests are counted rather than run: several calls between two loop passes collapse
        /// into one updateResolution call. The loop is restarted if it is not running.
        /// </summary>
        public bool UpdateResolution()
        {
            try
            {
                if(thdWasResizeLoop == null || !thdWasResizeLoop.IsAlive) {  RunResize();    }
                    
                ResizeTime++;
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Background thread that polls ResizeTime and forwards pending resolution updates.
        /// </summary>
        Thread thdWasResizeLoop;
        /// <summary>
        /// Shared with the resize thread without locking; the loop resets it to 0 before each
        /// update it runs.
        /// </summary>
        int ResizeTime = 0;
        /// <summary>
        /// Replaces any running loop with a new one. The loop checks every 200 ms and sleeps a
        /// further 200 ms after each update, so updates run at most once every 400 ms.
        /// </summary>
        public void RunResize()
        {

            if (thdWasResizeLoop != null && thdWasResizeLoop.IsAlive)
            {
                thdWasResizeLoop.Abort();
                thdWasResizeLoop = null;
            }


            thdWasResizeLoop = new Thread(() => {
                while (true)
                {

                    if (ResizeTime > 0 && browserClient != null && browserClient.RenderHandler != null && m_bIsBrowserClientInitialed)
                    {
                        ResizeTime = 0;
                        RenderHandler.updateResolution(browserClient.GetBrowser());
                        CAVerDebug.Log("onPaint number of command:{0}", ResizeTime);
                        Thread.Sleep(200);
                    }
                    Thread.Sleep(200);
                }
            });

            thdWasResizeLoop.IsBackground = true;
            thdWasResizeLoop.Start();
        }

        public bool DragAndMoveMode(bool bisMoveing)
        {
            try
            {
                RenderHandler.bIsMovingAction = bisMoveing;
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Disabling also stops the resize loop; UpdateResolution or RunResize starts it again
        /// later.
        /// </summary>
        public bool UpdateIsEnable(bool bisEnable)
        {
            try
            {
                if (!bisEnable)
                {
                    RenderHandler.UpdateEnableValue(bisEnable);
                    if (thdWasResizeLoop != null && thdWasResizeLoop.IsAlive) { thdWasResizeLoop.Abort(); }
                    thdWasResizeLoop = null;
                }
                RenderHandler.UpdateEnableValue(bisEnable);
                return true;
            } catch (Exception){ }
            return false;
        }

        public bool UpdateWebVisibility(bool bIsHidden)
        {
            try
            {
                RenderHandler.UpdateWebVisibility(bIsHidden);
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Goes through the property, which injects the stylesheet again right away when the value
        /// changes and a browser exists.
        /// </summary>
        public bool SetCSS(string SetCSS)
        {
            try
            {
                CSSCustomSetting = SetCSS;
                return true;
            }
            catch { }
            return false;
        }
        
        public bool GetCSS(out string CSS)
        {
            CSS = "";
            try
            {
                CSS = CSSCustomSetting;                
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// The setter acts only on a changed value. In the constructor browserClient is still null,
        /// so there the CSS is only stored and gets injected at the next load end.
        /// </summary>
        private string CSSCustomSetting
        {
            get
            {
                return m_CSSCustomSetting;
            }
            set
            {
                if (m_CSSCustomSetting != value)
                {
                    m_CSSCustomSetting = value;
                    if (browserClient != null)
                    {
                        IFrame opFrame = browserClient.GetMainFrame();
                        if (opFrame != null)
                            ReloadCss(opFrame);
                    }
                }
            }
        }

        /// <summary>
        /// Signaled by OnBeforeClose, or directly when no browser exists, so that CloseBrowser can
        /// wait for the close to finish.
        /// </summary>
        ManualResetEventSlim closeFinishedEvent;
        /// <summary>
        /// Asks the host to close and waits until OnBeforeClose signals, then disposes the client.
        /// The wait happens inside browserLock, so other holders of the lock block until the close
        /// completes.
        /// </summary>
        public void CloseBrowser(bool isForcingClose)
        {
            // earlier close before create this message
            closeFinishedEvent = new ManualResetEventSlim(false);
            bool failured = false;
            lock (browserLock)
            {
                if ( browserClient.GetBrowser() != null)
                {
                    LifeSpanHandler.OnBeforeCloseEvent = OnBeforeClose;
                    browserClient.GetBrowserHost().CloseBrowser(isForcingClose);
                    if (browserClient.GetBrowser() != null)
                    {
                        browserClient.GetBrowser().Dispose();
                    }
                }
                else
                {
                    closeFinishedEvent.Set();
                }
                closeFinishedEvent.Wait();
                UninitClient();
            }
            closeFinishedEvent = null;           
            GC.SuppressFinalize(this);         
        }

        /// <summary>
        /// Wired in CloseBrowser only; it stops the resize loop, detaches the life span handler and
        /// releases the waiting CloseBrowser.
        /// </summary>
        private void OnBeforeClose(object sender, IBrowser browser)
        {
            if (thdWasResizeLoop != null && thdWasResizeLoop.IsAlive) { thdWasResizeLoop.Abort(); }
            browserClient.LifeSpanHandler = null; // NULL VALUE WITH GC.suppress failure. 
            closeFinishedEvent.Set();
        }

        /// <summary>
        /// Disposal errors are swallowed, so CloseBrowser finishes even if the client is already
        /// disposed.
        /// </summary>
        private void UninitClient()
        {
            try
            {
                browserClient.Dispose();
            }
            catch(Exception) { }
        }
    }
}
