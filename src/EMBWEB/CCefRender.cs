/*
 * Takes frames painted by a windowless CEF browser and passes them, with a stream description kept
 * in objInfo, to the PIP web merge calls on CControllayer.Singleton, so the page is mixed in at a
 * set rectangle. The host sets the page size through nWindowWidth and nWindowHeight. GetViewRect
 * reports that size to CEF, and UpdateRect rescales it from the original size in proportion to the
 * mix rectangle. OnPaint sends main frames through objInfo, and popup frames through objInfoPop,
 * which uses a stream ID one lower and a position mapped into the main mix rectangle. Fields
 * shared by CEF callbacks, host calls and the threads started by ForceToRefreshInfo are mostly
 * changed under browserLock. WPF mouse and keyboard input is turned into CEF events, with
 * coordinates scaled by the last painted size.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Media.Imaging;
using Xilium.CefGlue;
using CefGlue = Xilium.CefGlue;

using GraphManagerLib;
using InfoTracker;
using System.Windows;
using System.Threading;

namespace Controllayer.EMBWEB
{
    /// <summary>
    /// CEF render handler for an off-screen browser whose pixels go to the merge device instead of
    /// a window.
    /// </summary>
    class CefRender : CefRenderHandler
    {
        public OnGetScreenPointEventHandler GetScreenPointEvent { private get; set; }
        /// <summary>
        /// When true, OnPaint restarts PostBlankTimer on every main frame and drops frames larger
        /// than the last reported view size, and updateResolution asks CEF to resize. The setter
        /// takes browserLock; the getter does not.
        /// </summary>
        public bool bIsAutoMode
        {
            get
            {
                return m_bIsAutoMode;
            }
            set
            {
                lock (browserLock)
                {
                    m_bIsAutoMode = value;
                }
            }
        }
        /// <summary>
        /// Cleared by updateResolution. UpdateRect only reads it in the condition for a log line.
        /// </summary>
        public bool bIsMovingAction
        {
            get
            {
                return m_bIsMovingAction;
            }

            set
            {
                lock (browserLock)
                {
                    m_bIsMovingAction = value;
                }
            }
        }

        #region Parameter

        /// <summary>
        /// Description of the main page stream: mix rectangle, size, stride, length, transparency
        /// and pixel format. OnPaint, UpdateRect and the enable and visibility calls change it, and
        /// every merge call for the main stream receives it.
        /// </summary>
        public AV_VIDEO_STREAM objInfo = new AV_VIDEO_STREAM();
        /// <summary>
        /// Snapshot of objInfo that CheckIsNeedUpdate compares against and refreshes.
        /// </summary>
        public AV_VIDEO_STREAM objPreInfo = new AV_VIDEO_STREAM();
        /// <summary>
        /// OnPaint ignores every frame, main and popup, until the host sets this to true.
        /// </summary>
        public bool bCanMerge;        
        /// <summary>
        /// View size reported to CEF by GetViewRect and GetRootScreenRect. The constructor and
        /// UpdateRect keep it a multiple of 16.
        /// </summary>
        public int nWindowHeight;
        public int nWindowWidth;
        /// <summary>
        /// Copies of the view size as last reported to CEF. OnPaint compares frame sizes against
        /// them, and the popup scaling divides by them.
        /// </summary>
        public int nWindowHeightAfter;
        public int nWindowWidthAfter;
        private readonly uint _unID = 0;
        /// <summary>
        /// Initial mix rectangle that InitInfo copies into objInfo.
        /// </summary>
        private System.Drawing.Rectangle rRect = new System.Drawing.Rectangle();

        //add for trello #3002        
        private object browserLock = new object();
        private bool m_bIsMovingAction = false;
        private bool m_bIsFirstMergeVideo = true;
        private bool bIsStart = false;
        /// <summary>
        /// In auto mode, measures time since the last main frame or resize request. UpdateRect and
        /// RePaintRectandLocation test whether it has passed 500 ms.
        /// </summary>
        private System.Diagnostics.Stopwatch PostBlankTimer = new System.Diagnostics.Stopwatch();
        private long reftime = 0;
        private int i = 0;
        private long lCountToRefresh = 0;
        private IntPtr bufferTmp = new IntPtr();
        private double dLastDostBlank = 0;
        /// <summary>
        /// Base page size at scale 1.0, which UpdateRect multiplies. The constructor replaces these
        /// defaults with the initial size.
        /// </summary>
        private double dOrginalWidth = 640;
        private double dOrginalHeoght = 360;
        private bool m_bIsAutoMode = true;
        private System.Windows.Media.Imaging.WriteableBitmap _popupImageBitmap;
        public bool bIsUpdate = false;
        private long lPreSec = 0;
        /// <summary>
        /// Popup position and size last reported by OnPopupSize. Popup frames painted before any
        /// report are placed at offset 0,0.
        /// </summary>
        CefRectangle CefLastRect = new CefRectangle();
        /// <summary>
        /// Description of the popup stream. OnPaint derives it from objInfo, and OnPopupShow and
        /// UpdateEnableValue toggle its mix flag.
        /// </summary>
        AV_VIDEO_STREAM objInfoPop = new AV_VIDEO_STREAM();
        /// <summary>
        /// Unrounded width and height of the last main frame that OnPaint accepted.
        /// UpdateBrowserOnPaint scales input coordinates by them.
        /// </summary>
        private double[] daCurrentWH = new double[2];
        /// <summary>
        /// Mix rectangle taken at InitInfo. It stays the reference that UpdateRect divides by, so
        /// scale ratios are always relative to the initial rectangle.
        /// </summary>
        private AV_RECT preRect = new AV_RECT();
        /// <summary>
        /// While positive, OnPaint re-sends the device setup on each main frame even if nothing
        /// changed, and counts it down by one per frame.
        /// </summary>
        private int nRefreshTime = 0;

        /// <summary>
        /// Ratios of the current mix rectangle to preRect, set by UpdateRect.
        /// </summary>
        private double HeightTimes = 1.0;
        private double WidthTimes = 1.0;
        private double lastTime = 0;
        public System.Drawing.Point pLastPoint;

        /// <summary>
        /// P/Invoke binding to kernel32 RtlMoveMemory, which copies count bytes from src to dest.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(IntPtr dest, IntPtr src, uint count);
        #endregion

        #region Constructor
        /// <summary>
        /// Rounds the initial size down to multiples of 16, so 650x370 becomes 640x368, and uses it
        /// as both the base size and the first view size before InitInfo fills objInfo.
        /// </summary>
        public CefRender(double initWidth, double initHeight, uint unID, System.Drawing.Rectangle _rRect, bool bIsHidden)
        {
            dOrginalWidth = (int)initWidth - (int)initWidth % 16;
            dOrginalHeoght = (int)initHeight - (int)initHeight % 16;

            nWindowWidth = (int)dOrginalWidth;
            nWindowHeight = (int)dOrginalHeoght;
            _unID = unID;
            rRect = _rRect;
            InitInfo(bIsHidden);
        }
        #endregion

        #region Override API
        /// <summary>
        /// Sets the popup mix flag to 1 or 0 and pushes objInfoPop to the device without a frame.
        /// OnPaint refreshes the other popup fields on the next popup paint.
        /// </summary>
        protected override void OnPopupShow(CefBrowser browser, bool show)
        {
            objInfoPop.bEnableMix = Convert.ToInt32(show);

            CControllayer.Singleton.MergePIPWebDevice(objInfoPop, false);
        }

        /// <summary>
        /// Only stores the rectangle. The next popup OnPaint uses its X and Y as the popup offset
        /// inside the page.
        /// </summary>
        protected override void OnPopupSize(CefBrowser browser, CefRectangle rect)
        {
            CefLastRect = rect;
        }

        protected override void OnImeCompositionRangeChanged(CefBrowser browser, CefRange selectedRange, CefRectangle[] characterBounds)
        {
            
        }

        protected override void OnCursorChange(CefBrowser browser, IntPtr cursorHandle, CefCursorType type, CefCursorInfo customCursorInfo)
        {
        }

        /// <summary>
        /// Main and popup frames arrive here as BGRA buffers of width x height pixels. Each path
        /// fills a stream description and hands it with the buffer to the merge calls, all under
        /// browserLock.
        /// </summary>
        protected override void OnPaint(CefBrowser browser, CefPaintElementType type, CefRectangle[] dirtyRects, IntPtr buffer, Int32 width, Int32 height)
        {
            if (!bCanMerge)
                return;

            if (type == CefPaintElementType.Popup)
            {
                lock (browserLock)
                {
                    // The popup takes its mix flag, ID, transparency, format and scale from
                    // objInfo, so it waits until a main frame has set the main size.
                    if (objInfo.dwWidth == 0 || objInfo.dwHeight == 0)
                        return;

                    try
                    {
                        foreach (CefRectangle rect in dirtyRects)
                        {
                            // Empty dirty rectangles are skipped. Each remaining one sends the
                            // whole popup buffer again.
                            if (rect.Width == 0 || rect.Height == 0)
                                continue;
                            // Only the reported size is rounded down to 16. Stride and length keep
                            // the real width, so rows are still stepped correctly through the
                            // buffer.
                            int nPopWidth = width - width % 16;
                            int nPopHeight = height - height % 16;
                            uint priority = 0;
                            
                            objInfoPop.bEnableMix = objInfo.bEnableMix;
                            objInfoPop.dwStreamID = objInfo.dwStreamID - 1;
                            objInfoPop.dwWidth = (uint)nPopWidth;
                            objInfoPop.dwHeight = (uint)nPopHeight;

                            objInfoPop.dwStride = (uint)(width * 4);
                            objInfoPop.lLength = width * height * 4;
                            objInfoPop.dwTransparency = objInfo.dwTransparency;
                            objInfoPop.dwPixelFormat = objInfo.dwPixelFormat;

                            // Mix-rectangle pixels per page pixel. Example: a mix rectangle 1280
                            // wide over a 640-wide view gives 2.0, and a popup at X 100 with a
                            // rounded width of 192 maps to lleft+200 through lleft+584.
                            double widthTimes = (objInfo.rcMixPosition.lright - objInfo.rcMixPosition.lleft) / (double)nWindowWidthAfter;
                            double heightTimes = (objInfo.rcMixPosition.lbottom - objInfo.rcMixPosition.ltop) / (double)nWindowHeightAfter;

                            objInfoPop.rcMixPosition = new AV_RECT()
                            {
                                lleft = (int)(objInfo.rcMixPosition.lleft + CefLastRect.X * widthTimes),
                                ltop = (int)(objInfo.rcMixPosition.ltop + CefLastRect.Y * heightTimes),
                                lright = (int)(objInfo.rcMixPosition.lleft + (CefLastRect.X + nPopWidth) * widthTimes),
                                lbottom = (int)(objInfo.rcMixPosition.ltop + (CefLastRect.Y + nPopHeight) * heightTimes)
                            };

                            // The device setup is pushed before the frame. Afterwards the popup
                            // stream at ID-1 gets the same priority as the main stream.
                            CControllayer.Singleton.MergePIPWebDevice(objInfoPop, false);
                            CControllayer.Singleton.MergePIPWeb_Dtv(objInfoPop, buffer, false);

                            CControllayer.Singleton.GetVideoStreamPriority(objInfo.dwStreamID, ref priority);
                            CControllayer.Singleton.SetVideoStreamPriority(objInfo.dwStreamID - 1, priority, false);
                        }
                    }
                    catch { }
                }
            }
            else
            {
                // This check runs outside the lock. Main frames are dropped while mixing is
                // disabled.
                if (objInfo.bEnableMix == 0)
                    return;

                lock (browserLock)
                {
                    try
                    {
                        // Restarting here means ElapsedMilliseconds counts from the last main
                        // frame while in auto mode.
                        if (bIsAutoMode)
                        {
                            PostBlankTimer.Reset();
                            PostBlankTimer.Start();
                        }
                        bufferTmp = buffer;

                        if (bIsAutoMode)
                        {
                            // In auto mode, a frame larger than the last size reported to CEF,
                            // such as one still painted at the old size after a shrink, is
                            // dropped. The check is skipped while no size has been reported yet.
                            if (nWindowWidthAfter < width || nWindowHeightAfter < height)
                            {
                                if (nWindowHeightAfter != 0 && nWindowWidthAfter != 0)
                                {
                                    return;
                                }
                            }
                        }

                        //add for trello #4884
                        daCurrentWH[0] = width;
                        // The unrounded painted size is kept for UpdateBrowserOnPaint to map
                        // normalized input coordinates.
                        daCurrentWH[1] = height;

                        // Stride and length use the unrounded size, but the reported size is
                        // rounded down to 16. A 650x370 frame gives stride 2600 and length 962000
                        // with size 640x368.
                        objInfo.dwWidth = (uint)width;
                        objInfo.dwHeight = (uint)height;
                        objInfo.dwStride = (uint)(width * 4);
                        objInfo.lLength = width * height * 4;
                        objInfo.dwWidth = objInfo.dwWidth - objInfo.dwWidth % 16;
                        objInfo.dwHeight = objInfo.dwHeight - objInfo.dwHeight % 16;

                        // The first accepted main frame enables the stream and merges with the
                        // last argument true. Later frames pass false.
                        if (m_bIsFirstMergeVideo)
                        {
                            CControllayer.Singleton.EnableToMergePIPWeb_Dtv(objInfo);
                            CControllayer.Singleton.MergePIPWeb_Dtv(objInfo, buffer, true);
                            m_bIsFirstMergeVideo = false;
                        }
                        else
                        {
                            // On later frames, the device setup is re-sent only when
                            // CheckIsNeedUpdate finds a change since its last snapshot (it also
                            // takes a new snapshot) or while nRefreshTime is positive. The frame
                            // itself is merged whenever the mix flag is still 1.
                            CAVerDebug.Log("onPaint Info objInfo:{0}_{1}_{2}_{3}",
                                objInfo.rcMixPosition.lleft, objInfo.rcMixPosition.ltop, objInfo.rcMixPosition.lright, objInfo.rcMixPosition.lbottom);
                            //調整大小
                            if (CheckIsNeedUpdate() || nRefreshTime > 0)
                            {
                                CControllayer.Singleton.EnableToMergePIPWeb_Dtv(objInfo);
                                CControllayer.Singleton.MergePIPWebDevice(objInfo, false);
                                if (nRefreshTime > 0)
                                { nRefreshTime--; }
                            }
                            if (objInfo.bEnableMix == Convert.ToInt32(true))
                            {
                                CAVerDebug.Log("Rect update Merge dwWidth {0}, dwHeight {1}", objInfo.dwWidth, objInfo.dwHeight);
                                CAVerDebug.Log("onPaint Complete objInfo:{0}_{1}_{2}_{3}",
                                objInfo.rcMixPosition.lleft, objInfo.rcMixPosition.ltop, objInfo.rcMixPosition.lright, objInfo.rcMixPosition.lbottom);
                                CControllayer.Singleton.MergePIPWeb_Dtv(objInfo, buffer, false);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Raises dwTransparency by one, 0 to 1 or n to n+1 capped at 100, without taking the lock.
        /// After one second, a background thread restores the old value, recomputes the pixel
        /// format (2 at 100, otherwise 3) and pushes the setup. It then scrolls the page by -120
        /// and, 500 ms later, back by +120 at point 0,0. At 100, the bump leaves the value
        /// unchanged.
        /// </summary>
        public void ForceToRefreshInfo(CefBrowser cefbrowser)
        {
            if (objInfo.dwTransparency == 0)
            {
                objInfo.dwTransparency = 1;
                Thread thr = new Thread(o =>
                {
                    try
                    {
                        Thread.Sleep(1000);
                        objInfo.dwTransparency = 0;
                        objInfo.dwPixelFormat = (uint)(objInfo.dwTransparency == 100 ? 2 : 3);
                        CControllayer.Singleton.EnableToMergePIPWeb_Dtv(objInfo);
                        CControllayer.Singleton.MergePIPWebDevice(objInfo, false);
                        if (cefbrowser != null)
                        {
                            cefbrowser.GetHost().SendMouseWheelEvent(new CefGlue.CefMouseEvent(0, 0, CefGlue.CefEventFlags.None), -120, -120);
                            Thread.Sleep(500);
                            cefbrowser.GetHost().SendMouseWheelEvent(new CefGlue.CefMouseEvent(0, 0, CefGlue.CefEventFlags.None), 120, 120);
                        }
                    }
                    catch { }
                })
                { IsBackground = true };
                thr.Start();
            }
            else
            {
                uint Orginal = objInfo.dwTransparency;
                objInfo.dwTransparency = Orginal + 1 > 100 ? 100 : Orginal + 1;
                objInfo.dwPixelFormat = (uint)(objInfo.dwTransparency == 100 ? 2 : 3);
                Thread thr = new Thread(o =>
                {
                    try
                    {
                        Thread.Sleep(1000);
                        objInfo.dwTransparency = Orginal;
                        objInfo.dwPixelFormat = (uint)(objInfo.dwTransparency == 100 ? 2 : 3);
                        CControllayer.Singleton.EnableToMergePIPWeb_Dtv(objInfo);
                        CControllayer.Singleton.MergePIPWebDevice(objInfo, false);
                        if (cefbrowser != null)
                        {
                            cefbrowser.GetHost().SendMouseWheelEvent(new CefGlue.CefMouseEvent(0, 0, CefGlue.CefEventFlags.None), -120, -120);
                            Thread.Sleep(500);
                            cefbrowser.GetHost().SendMouseWheelEvent(new CefGlue.CefMouseEvent(0, 0, CefGlue.CefEventFlags.None), 120, 120);
                        }
                    }
                    catch { }
                })
                { IsBackground = true };
                thr.Start();
            }

        }
       
        /// <summary>
        /// for trello #3002,  copy objInfo to objInfoPre
        /// if objInfoPre != objInfo, It need to refresh WebBrowser
        /// </summary>
        private void CopyInfoToPreInfo()
        {
            // Copies each field that CheckIsNeedUpdate compares, including the four edges of
            // rcMixPosition one by one.
            objPreInfo.bEnableMix = objInfo.bEnableMix;
            objPreInfo.bFlipUpDown = objInfo.bFlipUpDown;
            objPreInfo.bstrImgFileName = objInfo.bstrImgFileName;
            objPreInfo.dwDuration = objInfo.dwDuration;
            objPreInfo.dwHeight = objInfo.dwHeight;
            objPreInfo.dwPixelFormat = objInfo.dwPixelFormat;
            objPreInfo.dwStreamID = objInfo.dwStreamID;
            objPreInfo.dwStride = objInfo.dwStride;
            objPreInfo.dwTransparency = objInfo.dwTransparency;
            objPreInfo.dwWidth = objInfo.dwWidth;
            objPreInfo.lLength = objInfo.lLength;
            objPreInfo.llRefTime = objInfo.llRefTime;
            objPreInfo.nColorSpace = objInfo.nColorSpace;
            objPreInfo.rcMixPosition.lbottom = objInfo.rcMixPosition.lbottom;
            objPreInfo.rcMixPosition.lleft = objInfo.rcMixPosition.lleft;
            objPreInfo.rcMixPosition.lright = objInfo.rcMixPosition.lright;
            objPreInfo.rcMixPosition.ltop = objInfo.rcMixPosition.ltop;
        }
        /// <summary>
        /// for trello #3002
        /// </summary>
        private bool CheckIsNeedUpdate()
        {
            // Any difference in the compared fields takes a new snapshot and returns true, so a
            // second call returns false until objInfo changes again. OnPaint calls it while
            // already holding browserLock, and Monitor locks are reentrant on the same thread.
            lock (browserLock)
            {
                if (objPreInfo.bEnableMix != objInfo.bEnableMix
                    || objPreInfo.bFlipUpDown != objInfo.bFlipUpDown
                    || objPreInfo.bstrImgFileName != objInfo.bstrImgFileName
                    || objPreInfo.dwDuration != objInfo.dwDuration
                    || objPreInfo.dwHeight != objInfo.dwHeight
                    || objPreInfo.dwPixelFormat != objInfo.dwPixelFormat
                    || objPreInfo.dwStreamID != objInfo.dwStreamID
                    || objPreInfo.dwStride != objInfo.dwStride
                    || objPreInfo.dwTransparency != objInfo.dwTransparency
                    || objPreInfo.dwWidth != objInfo.dwWidth
                    || objPreInfo.lLength != objInfo.lLength
                    || objPreInfo.llRefTime != objInfo.llRefTime
                    || objPreInfo.nColorSpace != objInfo.nColorSpace
                    || objPreInfo.rcMixPosition.lbottom != objInfo.rcMixPosition.lbottom
                    || objPreInfo.rcMixPosition.lleft != objInfo.rcMixPosition.lleft
                    || objPreInfo.rcMixPosition.lright != objInfo.rcMixPosition.lright
                    || objPreInfo.rcMixPosition.ltop != objInfo.rcMixPosition.ltop)
                {
                    CopyInfoToPreInfo();
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Draws the popup bitmap scaled into rect on top of bitmapSource, in place with bicubic
        /// interpolation, and returns that same bitmap. It returns null if either bitmap is null.
        /// </summary>
        private System.Drawing.Bitmap ImageMerge(System.Drawing.Bitmap bitmapSource, System.Drawing.Bitmap bitmapPopWindow, System.Drawing.Rectangle rect)
        {
            if (bitmapSource == null || bitmapPopWindow == null) return null;
            System.Drawing.Bitmap resultImage = bitmapSource;
            using (System.Drawing.Graphics flowChartGraph = System.Drawing.Graphics.FromImage(resultImage))
            {
                flowChartGraph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                flowChartGraph.DrawImage(bitmapPopWindow, rect);
                flowChartGraph.Save();
            }
            return resultImage;
        }

        protected override void OnScrollOffsetChanged(CefBrowser browser, double x, double y)
        {
           
        }

        protected override bool StartDragging(CefBrowser browser, CefDragData dragData, CefDragOperationsMask allowedOps, int x, int y)
        {
            return false;
        }

        protected override void UpdateDragCursor(CefBrowser browser, CefDragOperationsMask operation)
        {

        }

        /// <summary>
        /// While the left mouse button is not released, returns true without filling rect.
        /// Otherwise it reports the view size, without the lock that GetViewRect takes.
        /// </summary>
        protected override bool GetRootScreenRect(CefBrowser browser, ref CefRectangle rect)
        {
            if (Mouse.LeftButton != 0)
                return true;
            rect.Width = nWindowWidth;
            rect.Height = nWindowHeight;
            nWindowHeightAfter = nWindowHeight;
            nWindowWidthAfter = nWindowWidth;
            return true;
        }

        /// <summary>
        /// Returns true without setting any field of screenInfo.
        /// </summary>
        protected override bool GetScreenInfo(CefBrowser browser, CefScreenInfo screenInfo)
        {
            return true;
        }

        /// <summary>
        /// Returns true and leaves screenX and screenY as passed in.
        /// </summary>
        protected override bool GetScreenPoint(CefBrowser browser, int viewX, int viewY, ref int screenX, ref int screenY)
        {
            return true;
        }
        /// <summary>
        /// Returns the live array, not a copy, so callers see sizes written by later frames.
        /// </summary>
        public double[] GetCurrentWH()
        {
            return daCurrentWH;
        }
        /// <summary>
        /// Gives CEF the size to lay out and paint at, leaving X and Y unchanged, and records it as
        /// the After size that OnPaint checks frames against.
        /// </summary>
        protected override bool GetViewRect(CefBrowser browser, ref CefRectangle rect)
        {
            lock (browserLock)
            {
                rect.Width = nWindowWidth;
                rect.Height = nWindowHeight;
                nWindowHeightAfter = nWindowHeight;
                nWindowWidthAfter = nWindowWidth;
            }
            return true;
        }

        protected override global::Xilium.CefGlue.CefAccessibilityHandler GetAccessibilityHandler()
        {
            // No accessibility handler is supplied.
            return null;
        }
        #endregion

        #region Public API For CefRender
        /// <summary>
        /// A hidden page gets transparency 100 and pixel format 2; a visible one gets 0 and 3. The
        /// mix flag is set to 1 and the stream ID assigned. The starting rectangle is saved as
        /// preRect for later scale ratios, and PostBlankTimer is started.
        /// </summary>
        public void InitInfo(bool bIsHidden)
        {
            objInfo.rcMixPosition = new AV_RECT() { lleft = rRect.Left, lbottom = rRect.Bottom, lright = rRect.Right, ltop = rRect.Top };
            objInfo.dwTransparency = (uint)(bIsHidden ? 100 : 0);
            objInfo.bEnableMix = Convert.ToInt32(true);

            objInfo.dwStreamID = _unID;
            objInfo.dwPixelFormat = (uint)(bIsHidden ? 2 : 3);
            objInfo.llRefTime = (long)reftime;
            objInfo.nColorSpace = 6;

            preRect = objInfo.rcMixPosition;
            PostBlankTimer.Reset();
            PostBlankTimer.Start();
            dLastDostBlank = PostBlankTimer.ElapsedMilliseconds;
        }
        /// <summary>
        /// Scales the view size by the new rectangle over preRect, then rounds down to 16. Example:
        /// a preRect of 640x360 with an original size of 640x360 and a new rectangle of 960x540
        /// gives ratios of 1.5 and a view size of 960x528. WasResized is not sent here;
        /// updateResolution sends it.
        /// </summary>
        public bool UpdateRect(System.Drawing.Rectangle rRect, CefBrowser browser)
        {
            lock (browserLock)
            {
                objInfo.rcMixPosition = new AV_RECT() { lleft = rRect.Left, lbottom = rRect.Bottom, lright = rRect.Right, ltop = rRect.Top };

                try
                {
                    HeightTimes = (objInfo.rcMixPosition.lbottom - objInfo.rcMixPosition.ltop) / (double)(preRect.lbottom - preRect.ltop);
                    WidthTimes = (objInfo.rcMixPosition.lright - objInfo.rcMixPosition.lleft) / (double)(preRect.lright - preRect.lleft);

                    nWindowWidth = (int)(dOrginalWidth * WidthTimes);
                    nWindowHeight = (int)(dOrginalHeoght * HeightTimes);

                    nWindowHeight = nWindowHeight - nWindowHeight % 16;
                    nWindowWidth = nWindowWidth - nWindowWidth % 16;

                    CControllayer.Singleton.MergePIPWebDevice(objInfo, false);

                    CAVerDebug.Log("HeightTimes {0}, WidthTimes {1}, nWindowWidth {2}, nWindowHeight {3}", HeightTimes, WidthTimes, nWindowWidth, nWindowHeight);
                    if (browser != null)
                        browser.GetHost().NotifyMoveOrResizeStarted();


                    CAVerDebug.Log("Rect update Merge Before{0},{1}", objInfo.dwWidth, objInfo.dwHeight);
                    // This branch only writes a log line.
                    if (objInfo.bEnableMix == Convert.ToInt32(true))
                    {
                        if(PostBlankTimer.ElapsedMilliseconds > 500 || !bIsAutoMode || bIsMovingAction)
                        {
                            CAVerDebug.Log("Rect update Merge{0},{1}", objInfo.dwWidth, objInfo.dwHeight);
                        }                      

                    }
                    // Re-enables the stream and pushes the device setup again after the size
                    // change.
                    CControllayer.Singleton.EnableToMergePIPWeb_Dtv(objInfo);
                    CControllayer.Singleton.MergePIPWebDevice(objInfo, false);
                }
                catch
                {
                }
            }
            return true;
        }
        /// <summary>
        /// Repaint Sometimes lose location
        /// </summary>
        public bool RePaintRectandLocation()
        {
            // Returns true unless an exception occurs. When mixing is on and either 500 ms have
            // passed or auto mode is off, it only acquires and releases browserLock, which waits
            // for any holder to finish.
            try
            {
                if(objInfo.bEnableMix == Convert.ToInt32(true))
                {
                    if (PostBlankTimer.ElapsedMilliseconds > 500 || !bIsAutoMode)
                    {
                        lock (browserLock)
                        {
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Clears bIsMovingAction, then returns early in manual mode. In auto mode it sets
        /// bIsUpdate, tells CEF a resize started and that the view was resized so CEF queries
        /// GetViewRect again, and restarts PostBlankTimer. A null browser throws inside the try and
        /// returns false.
        /// </summary>
        public bool updateResolution(CefBrowser browser)
        {
            try
            {
                CAVerDebug.Log("Rect update Merge Resolution{0},{1}", objInfo.dwWidth, objInfo.dwHeight);
                lock (browserLock)
                {
                    bIsMovingAction = false;
                    if (!bIsAutoMode)
                        return true;
                    CAVerDebug.Log("Rect update Auto Merge Resolution{0},{1}", objInfo.dwWidth, objInfo.dwHeight);
                    bIsUpdate = true;
                    browser.GetHost().NotifyMoveOrResizeStarted();
                    browser.GetHost().WasResized();
                    PostBlankTimer.Reset();
                    PostBlankTimer.Start();

                    
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// x and y are fractions of the last painted size, so x 0.5 over a 640-wide frame sends
        /// 320. Type 0 sends a left press, a left release and focus, but only for a single click.
        /// Type 1 needs obj to be MouseWheelEventArgs and uses its Delta on both axes. Type 2 sends
        /// a right press and release, type 3 a move, and other types send nothing. There is no try
        /// block, so exceptions reach the caller.
        /// </summary>
        public bool UpdateBrowserOnPaint(CefBrowser browser, double x, double y, int clickCount, int type, Object obj)
        {

            int nx = (int)(daCurrentWH[0] * x);
            int ny = (int)(daCurrentWH[1] * y);

            switch (type)
            {
                case 0://click
                    if (clickCount == 1)
                    {
                        browser.GetHost().SendMouseClickEvent(new CefGlue.CefMouseEvent(nx, ny, CefGlue.CefEventFlags.LeftMouseButton),
                                                          CefGlue.CefMouseButtonType.Left, false, 1);
                        browser.GetHost().SendMouseClickEvent(new CefGlue.CefMouseEvent(nx, ny, CefGlue.CefEventFlags.LeftMouseButton),
                                                          CefGlue.CefMouseButtonType.Left, true, 1);
                        browser.GetHost().SendFocusEvent(true);
                    }
                    break;

                case 1://wheel
                    {
                        MouseWheelEventArgs wheel = obj as MouseWheelEventArgs;
                        browser.GetHost().SendMouseWheelEvent(new CefGlue.CefMouseEvent(nx, ny, CefGlue.CefEventFlags.None), wheel.Delta, wheel.Delta);
                    }
                    break;
                case 2:
                    browser.GetHost().SendMouseClickEvent(new CefGlue.CefMouseEvent(nx, ny, CefGlue.CefEventFlags.RightMouseButton),
                                                          CefGlue.CefMouseButtonType.Right, false, 1);
                    browser.GetHost().SendMouseClickEvent(new CefGlue.CefMouseEvent(nx, ny, CefGlue.CefEventFlags.RightMouseButton),
                                                            CefGlue.CefMouseButtonType.Right, true, 1);
                    break;
                case 3://move
                    browser.GetHost().SendMouseMoveEvent(new CefGlue.CefMouseEvent(nx, ny, CefGlue.CefEventFlags.None), false);
                    break;
            }
            return true;
        }

        public bool OnSendKeyInEvent(CefBrowser browser, Object arg, WebKeyInType eWebKeyInType)
        {
            try
            {
                CefKeyEvent keyEvent = new CefKeyEvent();
                switch (eWebKeyInType)
                {
                    case WebKeyInType.preKeyUp:
                    case WebKeyInType.preKeyDown:
                        {
                            // Both key types start as RawKeyDown; the key-up type is switched to
                            // KeyUp below. Alt combinations arrive as Key.System, so the real key
                            // is read from SystemKey and the event is marked as a system key.
                            KeyEventArgs keyUp = arg as KeyEventArgs;
                            if (keyUp != null)
                            {
                                {
                                    keyEvent = new CefKeyEvent()
                                    {
                                        EventType = CefGlue.CefKeyEventType.RawKeyDown,
                                        WindowsKeyCode = KeyInterop.VirtualKeyFromKey(keyUp.Key == Key.System ? keyUp.SystemKey : keyUp.Key),
                                        NativeKeyCode = 0,
                                        IsSystemKey = (keyUp.Key == Key.System),
                                    };

                                    if (keyUp.Key != Key.System)
                                    {
                                        // For keys consumed by the input method, the virtual key
                                        // comes from ImeProcessedKey.
                                        if (keyUp.Key == Key.ImeProcessed)
                                        {
                                            keyEvent.WindowsKeyCode = KeyInterop.VirtualKeyFromKey(keyUp.ImeProcessedKey);
                                        }
                                    }

                                    // The virtual key code is reused as the character. The A key,
                                    // code 0x41, gives 'A', whatever the shift state.
                                    keyEvent.Character = (Char)keyEvent.WindowsKeyCode;

                                    if (eWebKeyInType == WebKeyInType.preKeyUp)
                                        keyEvent.EventType = CefGlue.CefKeyEventType.KeyUp;

                                    keyEvent.Modifiers = GetKeyboardModifiers();
                                    browser.GetHost().SendKeyEvent(keyEvent);
                                }
                            }
                        }
                        break;
                    // Text input is sent one Char event per character, with the Windows key code
                    // set to the character value.
                    case WebKeyInType.preInput:
                        {
                            TextCompositionEventArgs textCompostionEventArgs = arg as TextCompositionEventArgs;
                            if (textCompostionEventArgs != null)
                            {
                                string strInputChars = textCompostionEventArgs.Text;

                                for (int i = 0; i < strInputChars.Length; i++)
                                {
                                    Char nInputChar = strInputChars[i];
                                    {
                                        keyEvent = new CefKeyEvent()
                                        {
                                            EventType = CefGlue.CefKeyEventType.Char,
                                            WindowsKeyCode = nInputChar,
                                        };
                                        keyEvent.Modifiers = GetKeyboardModifiers();
                                        browser.GetHost().SendKeyEvent(keyEvent);
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            catch
            {
                // Any exception while building or sending a key event returns false.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Enabling only sets the flag, and OnPaint starts merging on the next frame. Disabling
        /// first turns off a shown popup, then pushes the main stream with flag 0 and stops
        /// PostBlankTimer, which freezes its elapsed time.
        /// </summary>
        public void UpdateEnableValue(bool bisEnable)
        {
            lock (browserLock)
            {
                objInfo.bEnableMix = Convert.ToInt32(bisEnable);

                if (!bisEnable)
                {
                    if (objInfoPop.bEnableMix == 1)
                    {
                        objInfoPop.bEnableMix = 0;
                        CControllayer.Singleton.MergePIPWebDevice(objInfoPop, false);
                    }

                    CControllayer.Singleton.MergePIPWebDevice(objInfo, false);
                    PostBlankTimer.Stop();
                }
            }
        }
        /// <summary>
        /// Hidden maps to transparency 100 and pixel format 2, visible to 0 and 3. The change is
        /// pushed to the device at once, not on the next frame.
        /// </summary>
        public void UpdateWebVisibility(bool bIsHidden)
        {
            try
            {
                lock (browserLock)
                {
                    objInfo.dwTransparency = (uint)(bIsHidden ? 100 : 0);
                    objInfo.dwPixelFormat = (uint)(bIsHidden ? 2 : 3);
                    CControllayer.Singleton.EnableToMergePIPWeb_Dtv(objInfo);
                    CControllayer.Singleton.MergePIPWebDevice(objInfo, false);
                }
            }
            catch { }
        }
        #endregion

        #region Private API For CefRender
        /// <summary>
        /// Reads the WPF keyboard state at call time, not at the time of the original event. Only
        /// Alt, Control and Shift are mapped.
        /// </summary>
        CefGlue.CefEventFlags GetKeyboardModifiers()
        {
            CefGlue.CefEventFlags modifiers = CefGlue.CefEventFlags.None;
            if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                modifiers |= CefGlue.CefEventFlags.AltDown;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                modifiers |= CefGlue.CefEventFlags.ControlDown;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                modifiers |= CefGlue.CefEventFlags.ShiftDown;
            }
            return modifiers;
        }
        #endregion
    }
}
