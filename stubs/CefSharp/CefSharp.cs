// Stand-in for CefSharp (Chromium Embedded Framework for .NET; Chromium is not available here): the types and
// members the web overlay calls. An off-screen browser "loads" an address without fetching it and paints
// blank BGRA frames of its view size to its render handler. Types that only appear in the callers'
// signatures are empty.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using CefSharp.Structs;

namespace CefSharp
{
    public static class Cef
    {
        private static readonly object m_objLock = new object();
        private static bool m_bIsInitialized;

        public static bool IsInitialized
        {
            get { return m_bIsInitialized; }
        }

        /// <summary>
        /// Only sets the flag: the settings are ignored and no Chromium process is started, whereas
        /// CefSharp starts CEF with them here.
        /// </summary>
        public static bool Initialize(OffScreen.CefSettings objSettings)
        {
            lock (m_objLock)
            {
                if (m_bIsInitialized)
                {
                    return false;
                }
                m_bIsInitialized = true;
                return true;
            }
        }

        /// <summary>
        /// Clearing the flag lets Initialize succeed again, while CefSharp allows CEF to be
        /// initialized and shut down only once per process.
        /// </summary>
        public static void Shutdown()
        {
            lock (m_objLock)
            {
                m_bIsInitialized = false;
            }
        }
    }

    public enum LogSeverity
    {
        Disable = 99,
    }

    [Flags]
    public enum CefEventFlags
    {
        None = 0,
        ShiftDown = 1 << 1,
        ControlDown = 1 << 2,
        AltDown = 1 << 3,
        LeftMouseButton = 1 << 4,
        RightMouseButton = 1 << 6,
    }

    public enum MouseButtonType
    {
        Left = 0,
        Right = 2,
    }

    public enum KeyEventType
    {
        KeyDown = 1,
        KeyUp = 2,
        Char = 3,
    }

    public enum PaintElementType
    {
        View = 0,
        Popup = 1,
    }

    public enum WindowOpenDisposition
    {
    }

    public struct MouseEvent
    {
        public MouseEvent(int x, int y, CefEventFlags modifiers)
        {
            X = x;
            Y = y;
            Modifiers = modifiers;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public CefEventFlags Modifiers { get; private set; }
    }

    public struct KeyEvent
    {
        public KeyEventType Type { get; set; }
        public int WindowsKeyCode { get; set; }
        public int NativeKeyCode { get; set; }
        public bool IsSystemKey { get; set; }
        public CefEventFlags Modifiers { get; set; }
    }

    public interface IWebBrowser
    {
    }

    public interface IBrowserSettings
    {
    }

    public interface IRequestContext
    {
    }

    public interface IPopupFeatures
    {
    }

    public interface IWindowInfo
    {
    }

    public interface IDragData
    {
    }

    public interface IFrame
    {
        bool IsMain { get; }
        void ExecuteJavaScriptAsync(string strCode, string strScriptUrl = "about:blank");
    }

    public interface IBrowser : IDisposable
    {
        IBrowserHost GetHost();
        void Reload(bool bIgnoreCache);
    }

    public interface IBrowserHost
    {
        void SendMouseWheelEvent(MouseEvent objEvent, int nDeltaX, int nDeltaY);
        void SendMouseClickEvent(MouseEvent objEvent, MouseButtonType eButton, bool bMouseUp, int nClickCount);
        void SendMouseMoveEvent(MouseEvent objEvent, bool bMouseLeave);
        void SendKeyEvent(KeyEvent objEvent);
        void SendFocusEvent(bool bFocus);
        void NotifyMoveOrResizeStarted();
        void WasResized();
        void SetZoomLevel(double dZoomLevel);
        void CloseBrowser(bool bForceClose);
    }

    public interface ILifeSpanHandler
    {
        void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser);
        bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser);
        void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser);
    }

    public interface ILoadHandler
    {
        void OnFrameLoadEnd(IWebBrowser chromiumWebBrowser, FrameLoadEndEventArgs frameLoadEndArgs);
    }

    public interface IRenderHandler
    {
        Rect GetViewRect();
        void OnPaint(PaintElementType type, Rect dirtyRect, IntPtr buffer, int width, int height);
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public IFrame Frame { get; private set; }
        public string Url { get; private set; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IBrowser browser, IFrame frame, int httpStatusCode)
        {
            Browser = browser;
            Frame = frame;
            HttpStatusCode = httpStatusCode;
        }

        public IBrowser Browser { get; private set; }
        public IFrame Frame { get; private set; }
        public int HttpStatusCode { get; private set; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
    }

    public class LoadErrorEventArgs : EventArgs
    {
    }
}

namespace CefSharp.Structs
{
    public struct Rect
    {
        public Rect(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public struct ScreenInfo
    {
        public float DeviceScaleFactor { get; set; }
        public int Depth { get; set; }
        public int DepthPerComponent { get; set; }
        public bool IsMonochrome { get; set; }
        public Rect Rect { get; set; }
        public Rect AvailableRect { get; set; }
    }

    public struct Range
    {
    }

    public struct CursorInfo
    {
    }
}

namespace CefSharp.Enums
{
    public enum DragOperationsMask
    {
    }

    public enum TextInputMode
    {
    }

    public enum CursorType
    {
    }
}

namespace CefSharp.OffScreen
{
    public class CefSettings
    {
        private readonly Dictionary<string, string> m_dicCommandLineArgs = new Dictionary<string, string>();

        public IDictionary<string, string> CefCommandLineArgs
        {
            get { return m_dicCommandLineArgs; }
        }

        public LogSeverity LogSeverity { get; set; }
        public bool MultiThreadedMessageLoop { get; set; }
        public bool WindowlessRenderingEnabled { get; set; }
        public string BrowserSubprocessPath { get; set; }
        public string Locale { get; set; }
        public string AcceptLanguageList { get; set; }
    }

    public class ChromiumWebBrowser : IWebBrowser, IDisposable
    {
        private readonly object m_objLock = new object();
        private Task m_objLastTask = Task.CompletedTask;
        private Browser m_objBrowser;
        private string m_strAddress;
        private bool m_bIsDisposed;
        private bool m_bIsCreatePending;
        private EventHandler m_evtBrowserInitialized;

        /// <summary>
        /// browserSettings and requestContext are ignored here, while CefSharp applies them to the
        /// browser it creates.
        /// </summary>
        public ChromiumWebBrowser(string address, IBrowserSettings browserSettings, IRequestContext requestContext, bool automaticallyCreateBrowser)
        {
            m_strAddress = address;
            m_bIsCreatePending = automaticallyCreateBrowser;
        }

        // Chromium creates its browser asynchronously, after the caller has set its handlers: the stand-in creates it
        // when the caller listens for it (BrowserInitialized, set after the other handlers) or loads a page first.
        public event EventHandler BrowserInitialized
        {
            add
            {
                m_evtBrowserInitialized += value;
                PostCreateOr(null);
            }
            remove
            {
                m_evtBrowserInitialized -= value;
            }
        }

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IRenderHandler RenderHandler { get; set; }
        public ILoadHandler LoadHandler { get; set; }

        public IBrowser GetBrowser()
        {
            return m_objBrowser;
        }

        public IBrowserHost GetBrowserHost()
        {
            return (m_objBrowser != null) ? m_objBrowser.GetHost() : null;
        }

        public IFrame GetMainFrame()
        {
            return (m_objBrowser != null) ? m_objBrowser.MainFrame : null;
        }

        public void Load(string url)
        {
            m_strAddress = url;
            PostCreateOr(LoadAddress);
        }

        public void Dispose()
        {
            lock (m_objLock)
            {
                m_bIsDisposed = true;
            }
            LifeSpanHandler = null;
            RenderHandler = null;
            LoadHandler = null;
            m_evtBrowserInitialized = null;
            FrameLoadEnd = null;
        }

        public void Delete()
        {
            Dispose();
            m_objBrowser = null;
        }

        // a close posted before Dispose still runs, so that the browser's OnBeforeClose comes
        private void PostTask(Action objAction, bool bRunAfterDispose = false)
        {
            lock (m_objLock)
            {
                m_objLastTask = m_objLastTask.ContinueWith(t =>
                {
                    if (bRunAfterDispose || !m_bIsDisposed)
                    {
                        objAction();
                    }
                }, TaskScheduler.Default);
            }
        }

        // the creation, the first time; else objAction
        private void PostCreateOr(Action objAction)
        {
            lock (m_objLock)
            {
                if (m_bIsCreatePending)
                {
                    m_bIsCreatePending = false;
                    objAction = CreateBrowser;
                }
            }
            if (objAction != null)
            {
                PostTask(objAction);
            }
        }

        private void CreateBrowser()
        {
            string strInitialAddress = m_strAddress;
            m_objBrowser = new Browser(this);

            // as in CefSharp: the browser is initialized before the life-span handler hears of it
            EventHandler objInitialized = m_evtBrowserInitialized;
            if (objInitialized != null)
            {
                objInitialized(this, EventArgs.Empty);
            }

            ILifeSpanHandler objLifeSpan = LifeSpanHandler;
            if (objLifeSpan != null)
            {
                objLifeSpan.OnAfterCreated(this, m_objBrowser);
            }

            if (!string.IsNullOrEmpty(strInitialAddress))
            {
                LoadAddress();
            }
        }

        // Nothing is fetched: the frame ends loading with status 0 and shows a blank page. As in CefSharp, the
        // browser raises FrameLoadEnd, then tells its load handler.
        private void LoadAddress()
        {
            if (m_objBrowser == null || m_objBrowser.IsClosed)
            {
                return;
            }

            Paint();

            FrameLoadEndEventArgs objArgs = new FrameLoadEndEventArgs(m_objBrowser, m_objBrowser.MainFrame, 0);
            EventHandler<FrameLoadEndEventArgs> objLoadEnd = FrameLoadEnd;
            if (objLoadEnd != null)
            {
                objLoadEnd(this, objArgs);
            }

            ILoadHandler objLoadHandler = LoadHandler;
            if (objLoadHandler != null)
            {
                objLoadHandler.OnFrameLoadEnd(this, objArgs);
            }
        }

        private void Paint()
        {
            IRenderHandler objRender = RenderHandler;
            if (objRender == null || m_objBrowser == null || m_objBrowser.IsClosed)
            {
                return;
            }

            Rect rcView = objRender.GetViewRect();
            if (rcView.Width <= 0 || rcView.Height <= 0)
            {
                return;
            }

            byte[] byBuffer = new byte[rcView.Width * rcView.Height * 4];
            GCHandle hBuffer = GCHandle.Alloc(byBuffer, GCHandleType.Pinned);
            try
            {
                objRender.OnPaint(PaintElementType.View, new Rect(0, 0, rcView.Width, rcView.Height), hBuffer.AddrOfPinnedObject(), rcView.Width, rcView.Height);
            }
            finally
            {
                hBuffer.Free();
            }
        }

        // the browser and handler of the CloseBrowser call: Dispose and Delete may have cleared them since
        private void Close(Browser objBrowser, ILifeSpanHandler objLifeSpan)
        {
            if (objBrowser.IsClosed)
            {
                return;
            }

            if (objLifeSpan != null)
            {
                objLifeSpan.DoClose(this, objBrowser);
            }
            objBrowser.IsClosed = true;
            if (objLifeSpan != null)
            {
                objLifeSpan.OnBeforeClose(this, objBrowser);
            }
        }

        private class Frame : IFrame
        {
            /// <summary>
            /// This stub has only one frame, so it always answers true, while in CefSharp subframes
            /// answer false.
            /// </summary>
            public bool IsMain
            {
                get { return true; }
            }

            // There is no script engine behind the blank page.
            public void ExecuteJavaScriptAsync(string strCode, string strScriptUrl = "about:blank")
            {
            }
        }

        private class Browser : IBrowser, IBrowserHost
        {
            private readonly ChromiumWebBrowser m_objOwner;

            public Browser(ChromiumWebBrowser objOwner)
            {
                m_objOwner = objOwner;
                MainFrame = new Frame();
            }

            public IFrame MainFrame { get; private set; }
            public bool IsClosed { get; set; }

            public IBrowserHost GetHost()
            {
                return this;
            }

            /// <summary>
            /// bIgnoreCache is ignored because nothing is fetched or cached: the reload repaints
            /// blank and raises the load end with status 0 again, while CefSharp reloads the page
            /// from its source.
            /// </summary>
            public void Reload(bool bIgnoreCache)
            {
                m_objOwner.PostTask(m_objOwner.LoadAddress);
            }

            // Releases the caller's reference only, as in CefSharp; CloseBrowser closes.
            public void Dispose()
            {
            }

            // The blank page takes no input.
            public void SendMouseWheelEvent(MouseEvent objEvent, int nDeltaX, int nDeltaY)
            {
            }

            public void SendMouseClickEvent(MouseEvent objEvent, MouseButtonType eButton, bool bMouseUp, int nClickCount)
            {
            }

            public void SendMouseMoveEvent(MouseEvent objEvent, bool bMouseLeave)
            {
            }

            public void SendKeyEvent(KeyEvent objEvent)
            {
            }

            public void SendFocusEvent(bool bFocus)
            {
            }

            /// <summary>
            /// The zoom level is ignored and nothing is repainted, unlike CefSharp, which rescales
            /// and redraws the page.
            /// </summary>
            public void SetZoomLevel(double dZoomLevel)
            {
            }

            public void NotifyMoveOrResizeStarted()
            {
            }

            public void WasResized()
            {
                m_objOwner.PostTask(m_objOwner.Paint);
            }

            /// <summary>
            /// bForceClose is ignored because the blank page has no unload handlers, while in
            /// CefSharp a close without force lets the page's beforeunload handlers run first.
            /// </summary>
            public void CloseBrowser(bool bForceClose)
            {
                ILifeSpanHandler objLifeSpan = m_objOwner.LifeSpanHandler;
                m_objOwner.PostTask(() => m_objOwner.Close(this, objLifeSpan), true);
            }
        }
    }
}
