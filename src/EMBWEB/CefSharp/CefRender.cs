/*
 * Acts as the offscreen render handler for one CefSharp browser, turning painted frames into video
 * stream descriptions that CControllayer.Singleton merges as picture-in-picture layers. The main
 * view uses objInfo with the stream ID from the constructor, and popups use objInfoPop with the ID
 * one below it. Sizes are cut to multiples of 16, and browserLock guards the shared state.
 * UpdateRect and updateResolution change the view size that CEF reads back through GetViewRect and
 * GetScreenInfo, and OnPaint forwards frames only once bCanMerge is true. Input helpers turn WPF
 * key events and mouse positions, given as fractions of the painted frame, into CEF events.
 */
using System;
using System.Windows.Media.Imaging;
using CefSharp.Structs;
using CefSharp;
using CefSharp.OffScreen;
using System.Drawing;
using System.Runtime.InteropServices;
using Controllayer;
using GraphManagerLib;
using System.Runtime.CompilerServices;
using CefSharp.Enums;
using System.Windows.Input;
using System.Diagnostics;
using System.Threading;

namespace Controllayer.EMBWEB.CefSharp
{
    class CefRender : IRenderHandler
    {
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(IntPtr dest, IntPtr src, uint count);
        /// <summary>
        /// OnPaint does nothing until this is set to true, so no frame reaches the mixer before the
        /// owner enables merging.
        /// </summary>
        public bool bCanMerge = false;
        /// <summary>
        /// Current view size reported to CEF; the constructor and UpdateRect keep it at multiples
        /// of 16.
        /// </summary>
        public int nWindowHeight;
        public int nWindowWidth;
        /// <summary>
        /// These sizes are copied from nWindowWidth/Height by GetViewRect, or by GetScreenInfo when
        /// the left mouse button is up. OnPaint checks frames against them and scales popups by
        /// them, so they can lag the requested size during a drag.
        /// </summary>
        public int nWindowHeightAfter;
        public int nWindowWidthAfter;
        /// <summary>
        /// Written under browserLock but read without it. In auto mode OnPaint restarts
        /// PostBlankTimer on every paint and drops frames larger than the committed size, and
        /// updateResolution resizes only in this mode.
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
        /// Written under browserLock; updateResolution clears it.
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
        private readonly uint _unID;
        /// <summary>
        /// True until the first main-view paint, which takes the initial merge path in OnPaint.
        /// </summary>
        private bool m_bIsFirstMergeVideo = true;
        /// <summary>
        /// Describes the main-view stream that the update methods and OnPaint push to the mixer;
        /// objPreInfo is the snapshot that CheckIsNeedUpdate compares it with.
        /// </summary>
        public AV_VIDEO_STREAM objInfo = new AV_VIDEO_STREAM();
        public AV_VIDEO_STREAM objPreInfo = new AV_VIDEO_STREAM();
        /// <summary>
        /// Serializes access to the stream descriptions and sizes between CEF's paint callbacks and
        /// the owner's update calls.
        /// </summary>
        private object browserLock = new object();
        /// <summary>
        /// Baseline view size after rounding down to 16; UpdateRect scales it by how much the mix
        /// rectangle has changed relative to preRect.
        /// </summary>
        private double dOrginalWidth = 640;
        private double dOrginalHeoght = 360;
        /// <summary>
        /// Restarted by InitInfo, by updateResolution and by each auto-mode paint, and stopped when
        /// mixing is disabled; while running, its elapsed time is the time since the last of these.
        /// </summary>
        System.Diagnostics.Stopwatch PostBlankTimer = new System.Diagnostics.Stopwatch();
        private Rectangle rRect;
        private bool m_bIsAutoMode = true;
        private bool m_bIsMovingAction = false;
        private bool bIsStart;

        private long reftime;
        private int i = 0;

        private long lCountToRefresh = 0;
        private IntPtr bufferTmp = new IntPtr();
        private double dLastDostBlank = 0;
        WriteableBitmap _popupImageBitmap;
        private long lPreSec = 0;
        int nRefreshTime = 0;
        double lastTime = 0;
        /// <summary>
        /// Popup position and size last reported by OnPopupSize, in view pixels.
        /// </summary>
        global::CefSharp.Structs.Rect CefLastRect = new global::CefSharp.Structs.Rect();
        GraphManagerLib.AV_VIDEO_STREAM objInfoPop = new GraphManagerLib.AV_VIDEO_STREAM();
        /// <summary>
        /// Width and height of the last accepted main-view frame, before rounding to 16;
        /// UpdateBrowserOnPaint scales input fractions by these.
        /// </summary>
        double[] daCurrentWH = new double[2];
        /// <summary>
        /// Mix rectangle saved by InitInfo, the reference that UpdateRect divides the new rectangle
        /// by.
        /// </summary>
        GraphManagerLib.AV_RECT preRect = new GraphManagerLib.AV_RECT();
        public Point pLastPoint = new Point();
        public bool bIsUpdate = false;
        double HeightTimes = 1;
        double WidthTimes = 1;
        /// <summary>
        /// Rounds the requested size down to a multiple of 16 before using it as both baseline and
        /// current view size, e.g. 1366 x 768 becomes 1360 x 768. InitInfo runs last because it
        /// copies rRect and _unID into objInfo.
        /// </summary>
        public CefRender(double initWidth, double initHeight, uint unID, Rectangle _rRect, bool bIsHidden)
        {
            dOrginalWidth = (int)initWidth - (int)initWidth % 16;
            dOrginalHeoght = (int)initHeight - (int)initHeight % 16;

            nWindowWidth = (int)dOrginalWidth;
            nWindowHeight = (int)dOrginalHeoght;

            _unID = unID;
            rRect = _rRect;
            InitInfo(bIsHidden);
        }

        /// <summary>
        /// Briefly changes transparency, then after one second on a background thread restores the
        /// old value, pushes it to the mixer, and scrolls the page down and back up by 120 so CEF
        /// paints again. From 0 it steps to 1; otherwise it adds 1, capped at 100. For example 40
        /// becomes 41 and then returns to 40, while 100 stays 100. Exceptions in the thread are
        /// swallowed.
        /// </summary>
        public void ForceToRefreshInfo(IBrowser cefbrowser)
        {
            if (objInfo.dwTransparency == 0)//original max 100 min 0
            {
                objInfo.dwTransparency = 1;
                Thread tdRefreshTask = new Thread((o) =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(1000);
                        objInfo.dwTransparency = 0;
                        // The format follows the transparency: 100 pairs with the opaque format,
                        // and any other value with non-inverted alpha.
                        objInfo.dwPixelFormat = (uint)(objInfo.dwTransparency == 100 ? PixelFormat.kPixelFormat_Opaque : PixelFormat.kPixelFormat_AlphaNoninverted);
                        CControllayer.Singleton.EnableToMergePIPWeb_Dtv(objInfo);
                        CControllayer.Singleton.MergePIPWebDevice(objInfo, false);


                        if (cefbrowser != null)
                        {
                            cefbrowser.GetHost().SendMouseWheelEvent(new MouseEvent(0, 0, CefEventFlags.None), -120, -120);
                            Thread.Sleep(500);
                            cefbrowser.GetHost().SendMouseWheelEvent(new MouseEvent(0, 0, CefEventFlags.None), 120, 120);
                        }
                    }
                    catch (Exception)
                    { }
                })
                { IsBackground = true };
                tdRefreshTask.Start();
            }
            else
            {
                uint Orginal = objInfo.dwTransparency;
                objInfo.dwTransparency = (Orginal + 1) > 100 ? 100 : Orginal + 1;

                objInfo.dwPixelFormat = (uint)(objInfo.dwTransparency == 100 ? PixelFormat.kPixelFormat_Opaque : PixelFormat.kPixelFormat_AlphaNoninverted);
                var RefreshTask = new Thread((o) =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(1000);
                        objInfo.dwTransparency = Orginal;
                        objInfo.dwPixelFormat = (uint)(objInfo.dwTransparency == 100 ? PixelFormat.kPixelFormat_Opaque : PixelFormat.kPixelFormat_AlphaNoninverted);
                        CControllayer.Singleton.EnableToMergePIPWeb_Dtv(objInfo);
                        CControllayer.Singleton.MergePIPWebDevice(objInfo, false);
                        if (cefbrowser != null)
                        {
                            cefbrowser.GetHost().SendMouseWheelEvent(new MouseEvent(0, 0, CefEventFlags.None), -120, -120);
                            Thread.Sleep(500);
                            cefbrowser.GetHost().SendMouseWheelEvent(new MouseEvent(0, 0, CefEventFlags.None), 120, 120);
                        }
                    }
                    catch (Exception)
                    { }
                })
                { IsBackground = true };
                RefreshTask.Start();
            }
        }

        /// <summary>
        /// Copies each compared field, including the four rectangle edges one by one, so the next
        /// CheckIsNeedUpdate starts from this state.
        /// </summary>
        private void CopyInfoToPreInfo()
        {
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
        /// Returns true once per change: when any field differs from objPreInfo it records the new
        /// state, so an identical call right after returns false.
        /// </summary>
        private bool CheckIsNeedUpdate()
        {

            lock (browserLock)
            {
                if ((objPreInfo.bEnableMix != objInfo.bEnableMix) ||
                    (objPreInfo.bFlipUpDown != objInfo.bFlipUpDown) ||
                    (objPreInfo.bstrImgFileName != objInfo.bstrImgFileName) ||
                    (objPreInfo.dwDuration != objInfo.dwDuration) ||
                    (objPreInfo.dwHeight != objInfo.dwHeight) ||
                    (objPreInfo.dwPixelFormat != objInfo.dwPixelFormat) ||
                    (objPreInfo.dwStreamID != objInfo.dwStreamID) ||
                    (objPreInfo.dwStride != objInfo.dwStride) ||
                    (objPreInfo.dwTransparency != objInfo.dwTransparency) ||
                    (objPreInfo.dwWidth != objInfo.dwWidth) ||
                    (objPreInfo.lLength != objInfo.lLength) ||
                    (objPreInfo.llRefTime != objInfo.llRefTime) ||
                    (objPreInfo.nColorSpace != objInfo.nColorSpace) ||
                    (objPreInfo.rcMixPosition.lbottom != objInfo.rcMixPosition.lbottom) ||
                    (objPreInfo.rcMixPosition.lleft != objInfo.rcMixPosition.lleft) ||
                    (objPreInfo.rcMixPosition.lright != objInfo.rcMixPosition.lright) ||
                    (objPreInfo.rcMixPosition.ltop != objInfo.rcMixPosition.ltop))
                {
                    CopyInfoToPreInfo();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Draws the popup bitmap into rect on bitmapSource itself and returns that same bitmap, so
        /// the source is changed in place; returns null if either input is null.
        /// </summary>
        private Bitmap ImageMerge(Bitmap bitmapSource, Bitmap bitmapPopWindow, Rectangle rect)
        {
            if (bitmapSource == null || bitmapPopWindow == null)
            {
                return null;
            }
            Bitmap mergeBitmap = bitmapSource;

            using (Graphics g = Graphics.FromImage(mergeBitmap))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(bitmapPopWindow, rect);
                g.Save();
            }

            return mergeBitmap;
        }

        /// <summary>
        /// Returns the live array, so callers see later paints update its values.
        /// </summary>
        public double[] GetCurrentWH()
        {
            return daCurrentWH;
        }
        /// <summary>
        /// Fills objInfo from rRect and the stream ID. Hidden maps to transparency 100 with the
        /// opaque format, and visible to 0 with alpha. The rectangle is stored as preRect for later
        /// scaling, and PostBlankTimer is restarted.
        /// </summary>
        public void InitInfo(bool bIsHidden)
        {
            objInfo.rcMixPosition = new AV_RECT() { lleft = rRect.Left, lbottom = rRect.Bottom, lright = rRect.Right, ltop = rRect.Top };
            objInfo.dwTransparency = (uint)(bIsHidden ? 100 : 0);
            objInfo.bEnableMix = Convert.ToInt32(true);
            objInfo.dwStreamID = _unID;
            objInfo.dwPixelFormat = (uint)(bIsHidden ? PixelFormat.kPixelFormat_Opaque : PixelFormat.kPixelFormat_AlphaNoninverted);
            objInfo.llRefTime = reftime;
            objInfo.nColorSpace = (uint)ColorSpace.kMCSpace_RGB;
            preRect = objInfo.rcMixPosition;

            PostBlankTimer.Reset();
            PostBlankTimer.Start();
            dLastDostBlank = PostBlankTimer.ElapsedMilliseconds;
        }

        /// <summary>
        /// Moves the mix rectangle and rescales the view in proportion to preRect. With preRect and
        /// the baseline both 640 x 360, a 1280 x 540 rectangle gives factors 2 and 1.5 and a view
        /// of 1280 x 540, then rounded to 1280 x 528. CEF is told a resize started and the new
        /// description is pushed. Exceptions are swallowed and it always returns true.
        /// </summary>
        public bool UpdateRect(Rectangle rRect, IBrowser browser)
        {
            lock (browserLock)
            {
                objInfo.rcMixPosition = new AV_RECT() { lleft = rRect.Left, lbottom = rRect.Bottom, lright = rRect.Right, ltop = rRect.Top };

                try
                {
                    HeightTimes = (double)(objInfo.rcMixPosition.lbottom - objInfo.rcMixPosition.ltop) / (double)(preRect.lbottom - preRect.ltop);
                    WidthTimes = (double)(objInfo.rcMixPosition.lright - objInfo.rcMixPosition.lleft) / (double)(preRect.lright - preRect.lleft);
                    nWindowWidth = (int)(dOrginalWidth * WidthTimes);
                    nWindowHeight = (int)(dOrginalHeoght * HeightTimes);
                    nWindowHeight -= nWindowHeight % 16;
                    nWindowWidth -= nWindowWidth % 16;

                    CControllayer.Singleton.MergePIPWebDevice(objInfo, false);
                    InfoTracker.CAVerDebug.Log("HeightTimes {0}, WidthTimes {1}, nWindowWidth {2}, nWindowHeight {3}", HeightTimes, WidthTimes, nWindowWidth, nWindowHeight);

                    browser?.GetHost().NotifyMoveOrResizeStarted();

                    InfoTracker.CAVerDebug.Log("Rect update Merge Before{0},{1}", objInfo.dwWidth, objInfo.dwHeight);
                    if (objInfo.bEnableMix == 1)
                    {
                        if (PostBlankTimer.ElapsedMilliseconds > 500 || bIsAutoMode == false || bIsMovingAction)
                        {
                            InfoTracker.CAVerDebug.Log("Rect update Merge{0},{1}", objInfo.dwWidth, objInfo.dwHeight);
                        }
                    }

                    CControllayer.Singleton.EnableToMergePIPWeb_Dtv(objInfo);
                    CControllayer.Singleton.MergePIPWebDevice(objInfo, false); 
                }
                catch
                { }
            }
            return true;
        }

        public bool RePaintRectandLocation()
        {

            try
            {
                if (objInfo.bEnableMix == 1)
                {
                    if (PostBlankTimer.ElapsedMilliseconds > 500 || bIsAutoMode == false)
                    {
                        lock (browserLock)
                        {
                        }
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Ends a moving action; in manual mode nothing else happens. In auto mode it sets
        /// bIsUpdate and calls WasResized, which makes CEF query GetViewRect again and paint at the
        /// new size, then restarts PostBlankTimer. A null browser throws inside the try and yields
        /// false.
        /// </summary>
        public bool updateResolution(IBrowser browser)
        {
            try
            {
                InfoTracker.CAVerDebug.Log("Rect update Merge Resolution{0},{1}", objInfo.dwWidth, objInfo.dwHeight);
                lock (browserLock)
                {
                    bIsMovingAction = false;
                    if (bIsAutoMode == false)
                    {
                        return true;
                    }
                    InfoTracker.CAVerDebug.Log("Rect update Auto Merge Resolution{0},{1}", objInfo.dwWidth, objInfo.dwHeight);
                    bIsUpdate = true;
                    browser.GetHost().NotifyMoveOrResizeStarted();
                    browser.GetHost().WasResized();
                    PostBlankTimer.Reset();
                    PostBlankTimer.Start();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Disabling at once pushes the off state for the popup stream (if it is on) and for the
        /// main stream, and stops PostBlankTimer. Enabling only sets the flag, so frames go out
        /// again on later paints.
        /// </summary>
        public void UpdateEnableValue(bool bisEnable)
        {
            lock (browserLock)
            {
                objInfo.bEnableMix = Convert.ToInt32(bisEnable);

                if (bisEnable == false)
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
        /// Applies the same hidden/visible mapping as InitInfo and pushes it at once; exceptions
        /// are ignored.
        /// </summary>
        public void UpdateWebVisibility(bool bIsHidden)
        {
            try
            {
                lock (browserLock)
                {
                    objInfo.dwTransparency = (uint)(bIsHidden ? 100 : 0);
                    objInfo.dwPixelFormat = (uint)(bIsHidden ? PixelFormat.kPixelFormat_Opaque : PixelFormat.kPixelFormat_AlphaNoninverted);
                    CControllayer.Singleton.EnableToMergePIPWeb_Dtv(objInfo);
                    CControllayer.Singleton.MergePIPWebDevice(objInfo, false);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Reads WPF's modifier state at call time; each flag is set when Keyboard.Modifiers equals
        /// that single key, e.g. holding only Ctrl gives ControlDown.
        /// </summary>
        private CefEventFlags GetKeyboardModifiers()
        {
            var modifiers = CefEventFlags.None;

            if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Alt)
            {
                modifiers = modifiers | CefEventFlags.AltDown;
            }

            if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control)
            {
                modifiers = modifiers | CefEventFlags.ControlDown;
            }

            if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Shift)
            {
                modifiers = modifiers | CefEventFlags.ShiftDown;
            }

            return modifiers;
        }

        /// <summary>
        /// Reports the current view size at scale factor 1 and 24-bit depth. While the left button
        /// is held, this call leaves the After fields unchanged.
        /// </summary>
        public ScreenInfo? GetScreenInfo()
        {
            ScreenInfo screeninfo = new ScreenInfo()
            {
                DeviceScaleFactor = 1.0f,
                Depth = 24,
                DepthPerComponent = 8,
                IsMonochrome = false,
                Rect = new Rect(0, 0, nWindowWidth, nWindowHeight),
                AvailableRect = new Rect(0, 0, nWindowWidth, nWindowHeight)
            };

            if (System.Windows.Input.Mouse.LeftButton == MouseButtonState.Released)
            {
                nWindowHeightAfter = nWindowHeight;
                nWindowWidthAfter = nWindowWidth;
            }
            return screeninfo;
        }

        /// <summary>
        /// CEF sizes its frames from this, so committing the After fields here lets OnPaint accept
        /// frames up to the size CEF was just told.
        /// </summary>
        public Rect GetViewRect()
        {
            lock (browserLock)
            {
                nWindowHeightAfter = nWindowHeight;
                nWindowWidthAfter = nWindowWidth;
                return new Rect(0, 0, nWindowWidth, nWindowHeight);
            }
        }

        public void OnVirtualKeyboardRequested(IBrowser browser, TextInputMode inputMode)
        {
        }

        public void OnImeCompositionRangeChanged(Range selectedRange, Rect[] characterBounds)
        {
        }

        public void UpdateDragCursor(DragOperationsMask operation)
        {
        }

        public void OnAcceleratedPaint(PaintElementType type, Rect dirtyRect, IntPtr sharedHandle)
        {
        }

        public void OnCursorChange(IntPtr cursor, global::CefSharp.Enums.CursorType type, CursorInfo customCursorInfo)
        {
        }

        /// <summary>
        /// Maps every view point to the screen origin (0, 0) and reports success.
        /// </summary>
        public bool GetScreenPoint(int viewX, int viewY, out int screenX, out int screenY)
        {
            screenX = 0;
            screenY = 0;
            return true;
        }

        /// <summary>
        /// Returning false tells CEF to cancel the drag.
        /// </summary>
        public bool StartDragging(IDragData dragData, DragOperationsMask mask, int x, int y)
        {
            return false;
        }

        /// <summary>
        /// Records where CEF draws the popup inside the view; OnPaint's popup branch positions the
        /// popup layer from it.
        /// </summary>
        public void OnPopupSize(Rect rect)
        {
            CefLastRect = rect;
        }

        /// <summary>
        /// Ignores all paints until bCanMerge is set, then handles popup and main-view buffers
        /// separately.
        /// </summary>
        public void OnPaint(PaintElementType type, Rect dirtyRect, IntPtr buffer, int width, int height)
        {
            if (bCanMerge == false)
            {
                return;
            }

            // The popup layer is placed only once the main frame size is known, since its position
            // is derived from the main mix rectangle.
            if (type == PaintElementType.Popup)
            {
                #region Popup Code

                lock (browserLock)
                {
                    if (objInfo.dwWidth == 0 || objInfo.dwHeight == 0)
                    {
                        return;
                    }

                    try
                    {
                        if (dirtyRect.Width == 0 || dirtyRect.Height == 0)
                        {
                            return;
                        }
                        // Width and height are rounded down to 16, but stride and length use the
                        // full size to match CEF's 4-byte-per-pixel rows. For example, a
                        // 200-pixel-wide popup is reported as 192 wide with stride 800.
                        int width1 = width - width % 16;
                        int height1 = height - height % 16;

                        uint uiStreamId;
                        objInfoPop.bEnableMix = objInfo.bEnableMix;

                        uiStreamId = objInfo.dwStreamID - 1;
                        objInfoPop.dwStreamID = uiStreamId;

                        objInfoPop.dwWidth = (uint)width1;
                        objInfoPop.dwHeight = (uint)height1;
                        objInfoPop.dwStride = (uint)(width * 4);
                        objInfoPop.lLength = width * height * 4;

                        objInfoPop.dwTransparency = objInfo.dwTransparency;
                        objInfoPop.dwPixelFormat = objInfo.dwPixelFormat;

                        // Scale from view pixels to mix-rectangle pixels, using the committed view
                        // size. A 1280-wide rectangle over a 640-wide view gives 2, so a popup at
                        // X 100 and 192 wide spans 200 to 584 from the rectangle's left edge.
                        double widthTimes = (double)(objInfo.rcMixPosition.lright - objInfo.rcMixPosition.lleft) / nWindowWidthAfter;
                        double heightTimes = (double)(objInfo.rcMixPosition.lbottom - objInfo.rcMixPosition.ltop) / nWindowHeightAfter;

                        objInfoPop.rcMixPosition = new AV_RECT()
                        {
                            lleft = (int)(objInfo.rcMixPosition.lleft + CefLastRect.X * widthTimes),
                            ltop = (int)(objInfo.rcMixPosition.ltop + CefLastRect.Y * heightTimes),
                            lright = (int)(objInfo.rcMixPosition.lleft + (CefLastRect.X + width1) * widthTimes),
                            lbottom = (int)(objInfo.rcMixPosition.ltop + (CefLastRect.Y + height1) * heightTimes)
                        };

                        CControllayer.Singleton.MergePIPWebDevice(objInfoPop, false);
                        CControllayer.Singleton.MergePIPWeb_Dtv(objInfoPop, buffer, false);

                        // Copies the main stream's current priority to the popup stream.
                        uint uPriority = 0;

                        CControllayer.Singleton.GetVideoStreamPriority(objInfo.dwStreamID, ref uPriority);

                        CControllayer.Singleton.SetVideoStreamPriority(objInfo.dwStreamID - 1, uPriority, false);
                    }
                    catch
                    {
                        return;
                    }
                }
                #endregion
            }
            else
            {
                // Main-view frames are dropped while mixing is off.
                if (objInfo.bEnableMix == 0)
                {
                    return;
                }

                lock (browserLock)
                {
                    try
                    {
                        // In auto mode each paint restarts the timer, so its elapsed time measures
                        // the gap since the last painted frame.
                        if (bIsAutoMode == true)
                        {
                            PostBlankTimer.Reset();
                            PostBlankTimer.Start();
                        }

                        bufferTmp = buffer;

                        // In auto mode a frame larger than the committed size, e.g. 1920 x 1080
                        // against 1280 x 720, is dropped. Zero committed sizes, as before
                        // GetViewRect has run, let any frame through.
                        if (bIsAutoMode)
                        {
                            if (nWindowWidthAfter < width || nWindowHeightAfter < height)
                            {
                                if (nWindowHeightAfter != 0 && nWindowWidthAfter != 0)
                                {
                                    return;
                                }
                            }
                        }

                        // The unrounded size is kept for input mapping, and stride and length
                        // describe the full buffer. Width and height are then cut to multiples of
                        // 16, e.g. 1366 becomes 1360 with stride still 5464.
                        daCurrentWH[0] = width;
                        daCurrentWH[1] = height;
                        objInfo.dwWidth = (uint)width;
                        objInfo.dwHeight = (uint)height;
                        objInfo.dwStride = (uint)(width * 4);
                        objInfo.lLength = width * height * 4;

                        objInfo.dwWidth = objInfo.dwWidth - objInfo.dwWidth % 16;
                        objInfo.dwHeight = objInfo.dwHeight - objInfo.dwHeight % 16;

                        // The first frame enables the stream and merges with the final argument
                        // true; later frames take the other path.
                        if (m_bIsFirstMergeVideo)
                        {
                            CControllayer.Singleton.EnableToMergePIPWeb_Dtv(objInfo);
                            CControllayer.Singleton.MergePIPWeb_Dtv(objInfo, buffer, true);
                            m_bIsFirstMergeVideo = false;
                        }
                        else
                        {
                            InfoTracker.CAVerDebug.Log("onPaint Info objInfo:{0}_{1}_{2}_{3}",
                                objInfo.rcMixPosition.lleft,
                                objInfo.rcMixPosition.ltop,
                                objInfo.rcMixPosition.lright,
                                objInfo.rcMixPosition.lbottom);

                            // Device settings are sent again only when the description changed
                            // since the last check or refresh passes remain; the frame buffer
                            // itself goes out on every enabled paint.
                            if (CheckIsNeedUpdate() || nRefreshTime > 0)
                            {
                                CControllayer.Singleton.EnableToMergePIPWeb_Dtv(objInfo);
                                CControllayer.Singleton.MergePIPWebDevice(objInfo, false);
                                if (nRefreshTime > 0)
                                    nRefreshTime--;

                            }

                            if (objInfo.bEnableMix == 1)
                            {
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
        /// Switches the popup layer on or off from CEF's show or hide notice and pushes the change.
        /// </summary>
        public void OnPopupShow(bool show)
        {
            objInfoPop.bEnableMix = Convert.ToInt32(show);
            CControllayer.Singleton.MergePIPWebDevice(objInfoPop, false);
        }

        public void Dispose()
        {
        }
        /// <summary>
        /// Translates WPF key and text events to CEF. Key up and key down become one KeyEvent,
        /// using SystemKey when Key is System (as with Alt combinations) and ImeProcessedKey for
        /// IME keys. Text input sends each character as a Char event. Arguments of the wrong type
        /// are ignored, and any exception, such as from a null browser, yields false.
        /// </summary>
        public bool OnSendKeyInEvent(IBrowser browser, object arg, WebKeyInType eWebKeyInType)
        {
            try
            {
                switch (eWebKeyInType)
                {
                    case WebKeyInType.preKeyUp:
                    case WebKeyInType.preKeyDown:
                        {
                            var @event = arg as System.Windows.Input.KeyEventArgs;

                            if (@event != null)
                            {
                                var keyEvent = new global::CefSharp.KeyEvent()
                                {
                                    Type = KeyEventType.KeyDown,
                                    WindowsKeyCode = System.Windows.Input.KeyInterop.VirtualKeyFromKey(@event.Key == Key.System ? @event.SystemKey : @event.Key),
                                    NativeKeyCode = 0,
                                    IsSystemKey = (@event.Key == Key.System)
                                };

                                if (@event.Key == Key.ImeProcessed)
                                {
                                    keyEvent.WindowsKeyCode = System.Windows.Input.KeyInterop.VirtualKeyFromKey(@event.ImeProcessedKey);
                                }

                                keyEvent.WindowsKeyCode = keyEvent.WindowsKeyCode;

                                if (eWebKeyInType == WebKeyInType.preKeyUp)
                                {
                                    keyEvent.Type = KeyEventType.KeyUp;
                                }

                                keyEvent.Modifiers = GetKeyboardModifiers();
                                browser.GetHost().SendKeyEvent(keyEvent);
                            }
                            break;
                        }
                    case WebKeyInType.preInput:
                        {
                            var @event = arg as System.Windows.Input.TextCompositionEventArgs;
                            if (@event != null)
                            {
                                string c = @event.Text;
                                for (int i = 0; i < c.Length; i++)
                                {
                                    char ch = c[i];

                                    var keyEvent = new global::CefSharp.KeyEvent()
                                    {
                                        Type = KeyEventType.Char,
                                        WindowsKeyCode = ch,
                                    };
                                    keyEvent.Modifiers = GetKeyboardModifiers();
                                    browser.GetHost().SendKeyEvent(keyEvent);
                                }
                            }
                            break;
                        }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// x and y are fractions of the last accepted frame, e.g. 0.5 and 0.25 on 1280 x 720 give
        /// (640, 180). Type 0 sends a left press and release plus focus, but only for a single
        /// click. Type 1 scrolls by the wheel delta on both axes, 2 sends a right press and
        /// release, and 3 moves the mouse. Other types do nothing, and it returns true whenever it
        /// completes.
        /// </summary>
        public bool UpdateBrowserOnPaint(IBrowser browser, double x, double y, int clickCount, int type, object obj)
        {
            int iX = (int)(daCurrentWH[0] * x);
            int iY = (int)(daCurrentWH[1] * y);

            switch (type)
            {
                case 0:
                    {
                        if (clickCount == 1)
                        {
                            browser.GetHost().SendMouseClickEvent(new MouseEvent(iX, iY, CefEventFlags.LeftMouseButton), MouseButtonType.Left, false, 1);
                            browser.GetHost().SendMouseClickEvent(new MouseEvent(iX, iY, CefEventFlags.LeftMouseButton), MouseButtonType.Left, true, 1);
                            browser.GetHost().SendFocusEvent(true);
                        }
                    }
                    break;
                case 1:
                    {
                        var wheelevent = obj as System.Windows.Input.MouseWheelEventArgs;
                        browser.GetHost().SendMouseWheelEvent(new MouseEvent(iX, iY, CefEventFlags.None), wheelevent.Delta, wheelevent.Delta);
                    }
                    break;
                case 2:
                    {
                        browser.GetHost().SendMouseClickEvent(new MouseEvent(iX, iY, CefEventFlags.RightMouseButton), MouseButtonType.Right, false, 1);
                        browser.GetHost().SendMouseClickEvent(new MouseEvent(iX, iY, CefEventFlags.RightMouseButton), MouseButtonType.Right, true, 1);
                    }
                    break;
                case 3:
                    {
                        browser.GetHost().SendMouseMoveEvent(new MouseEvent(iX, iY, CefEventFlags.None), false);
                    }
                    break;
            }

            return true;
        }
    }
}
