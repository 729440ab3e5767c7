/*
 * Keeps the list of embedded browser controls and routes calls to them by ID. start fixes up the
 * URL, initializes CEF the first time, and lists a new control only if its window comes up. Most
 * methods lock browserLock, find the control with GetWebObj and forward the call, turning an
 * unknown ID or any exception into false. StopRuntime stops every browser, or shuts CEF down when
 * none are listed, then shuts down each control's dispatcher and empties the list.
 */
using Controllayer.EMBWEB.CefSharp;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using System.Windows;

namespace Controllayer.EMBWEB
{
    public class WebResourceControl
    {
        /// <summary>
        /// Passed to each control that start creates; UpdateAllIsReadyValue changes existing
        /// controls but leaves this field as it is.
        /// </summary>
        public bool bCanMergeInitValue = false;
        public List<CefSharpControl> Browserlist = new List<CefSharpControl>();
        /// <summary>
        /// Guards Browserlist; GetWebObj takes no lock, so the methods that use it hold this one
        /// around the lookup and the forwarded call.
        /// </summary>
        object browserLock = new object();
        uint nCount = 0;




        string strExternalAudioName = "";
        private bool bIsDesktopAudio;

        public bool start(WebInfo webUnit, string css = "")
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(webUnit.strURL))
                {
                    //如果網址裡面沒有HTTPS或HTTP，幫他強制帶上
                    if (!webUnit.strURL.ToLower().Contains("http://") && !webUnit.strURL.ToLower().Contains("https://"))
                    {
                        webUnit.strURL = @"http://" + webUnit.strURL;
                    }
                }
            }
            catch { }
           
           

            // Any exception from the URL step above is swallowed and creation still goes ahead.
            try
            {
                lock (browserLock)
                {
                    // CEF is initialized at most once, under the lock, before the first control is
                    // built.
                    if (!global::CefSharp.Cef.IsInitialized)
                    {
                        //微軟的語系設置
                        System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");
                        //開始初始化
                        CefSharpControl.InitSetting(30, ci);
                    }
                    //弒後初始化畫面
                    var w = new CefSharpControl(webUnit, css, bCanMergeInitValue);
                    // A control whose window fails to initialize is stopped and never listed, so
                    // later ID lookups cannot reach it.
                    if (w.InitWebWindow())
                    {
                        Browserlist.Add(w);
                        return true;
                    }
                    else
                    {
                        w.StopWeb();
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Returns false for an unknown ID or an exception, otherwise the control's own result; the
        /// methods below follow the same pattern.
        /// </summary>
        public bool UpdateRectByID(uint unCurrentID, System.Drawing.Rectangle rRect)
        {
            try
            {
                lock (browserLock)
                {
                    var w = GetWebObj(unCurrentID);
                    if (w == null) return false;
                    return w.UpdateRECTLocation(rRect);
                }
            }
            catch { return false; }
        }

        public void UpdateAllIsReadyValue(bool bCanMerge) {
            try 
            {
                lock (browserLock)
                {
                    // Entries that are null are skipped rather than raising.
                    for (int i = Browserlist.Count - 1; i >= 0; i--)
                    {
                        if (Browserlist[i] != null)
                        {
                            Browserlist[i].SetCanMergeValue(bCanMerge);
                        }
                    }
                }
            }
            catch { }
        }

        public bool SetDragAndMoveMode(uint unCurrentID)
        {
            try
            {
                lock (browserLock)
                {
                    var w = GetWebObj(unCurrentID);
                    if (w == null) return false;
                    return w.DragAndMoveMode(true);
                }
            }
            catch { return false; }
        }

        public bool UpdateResolution(uint unCurrentID)
        {
            try
            {
                lock (browserLock)
                {
                    var w = GetWebObj(unCurrentID);
                    if (w == null) return false;
                    return w.UpdateResolution();
                }
            }
            catch { return false; }
        }

        public bool UpdateEnableValueByID(uint unCurrentID, bool bisEnable)
        {
            try
            {
                lock (browserLock)
                {
                    var w = GetWebObj(unCurrentID);
                    if (w == null) return false;
                    return w.UpdateIsEnable(bisEnable);
                }
            }
            catch (Exception) { return false; }
        }

        public bool UpdateWebVisibility(uint unCurrentID, bool bIsHidden)
        {
            try
            {
                lock (browserLock)
                {
                    var w = GetWebObj(unCurrentID);
                    if (w == null) return false;
                    return w.UpdateWebVisibility(bIsHidden);
                }
            }
            catch { return false; }
        }

        public bool ForceToRefreshInfo(uint unCurrentID)
        {
            try
            {
                lock (browserLock)
                {
                    var w = GetWebObj(unCurrentID);
                    if (w == null) return false;
                    return w.ForceToRefreshInfo();
                }
            }
            catch { return false; }
        }

        public bool ReloadWEBInfoByID(uint unCurrentID)
        {
            try
            {
                lock (browserLock)
                {
                    var w = GetWebObj(unCurrentID);
                    if (w == null) return false;
                    // The false argument reloads without ignoring the cache; the method reports
                    // true once the call returns, whatever the page does afterwards.
                    w.browserClient.GetBrowser().Reload(false);
                    return true;
                }
            }
            catch { return false; }
        }

        


        /// <summary>
        /// The result only says the control was found and the call did not throw.
        /// </summary>
        public bool SendKeyBoardEvent(uint unCurrentID, object arg, WebKeyInType eWebKeyInType)
        {
            try
            {
                lock (browserLock)
                {
                    var w = GetWebObj(unCurrentID);
                    if (w == null) return false;
                    w.SendKeyBoardEvent(arg, eWebKeyInType);
                    return true;
                }
            }
            catch { return false; }
        }



        public bool ChangeResizeMode(uint unCurrentID, bool bIsAuto)
        {
            try
            {
                lock (browserLock)
                {
                    var w = GetWebObj(unCurrentID);
                    if (w == null) return false;
                    w.ChangeResizeMode(bIsAuto);
                    return true;
                }
            }
            catch { return false; }
        }



        public bool GetWEBInfoByID(uint unCurrentID, ref WebInfo info)
        {
            try
            {
                // Reset before the lookup, so a false result leaves the caller holding the default
                // value rather than an earlier one.
                info = default(WebInfo);
                lock (browserLock)
                {
                    var w = GetWebObj(unCurrentID);
                    if (w == null) return false;
                    info = w.wInfo;
                    return true;
                }
            }
            catch { return false; }
        }

        public bool Set_CSS_ByID(uint unCurrentID, string _strCSS)
        {
            try
            {
                lock (browserLock)
                {
                    var w = GetWebObj(unCurrentID);
                    if (w == null) return false;
                    return w.SetCSS(_strCSS);

                }
            }
            catch { return false; }
        }

        public bool Get_CSS_ByID(uint unCurrentID, out string _strCSS)
        {
            // Assigned before the try so the out value is defined even when the lookup fails.
            _strCSS = "";
            try
            {
                lock (browserLock)
                {
                    var w = GetWebObj(unCurrentID);
                    if (w == null) return false;
                    return w.GetCSS(out _strCSS);

                }
            }
            catch { return false; }
        }


        public bool RemoveByID(uint unCurrentID)
        {
            try
            {
                lock (browserLock)
                {
                    var w = GetWebObj(unCurrentID);
                    if (w == null) return false;
                    try
                    {
                        // A control whose StopWeb returns false stays in the list, yet the method
                        // still returns true because the ID was found.
                        if (w.StopWeb() && Browserlist != null && Browserlist.Count>0)
                        {
                            Browserlist.Remove(w);
                        }
                    }
                    catch { }
                    return true;
                }
            }
            catch { return false; }
        }

        public bool ZoomByID(uint unCurrentID, double ZoomSize)
        {
            try
            {
                lock (browserLock)
                {
                    var w = GetWebObj(unCurrentID);
                    if (w == null) return false;
                    w.OnZoomWeb(ZoomSize);
                    return true;

                }
            }
            catch { return false; }
        }

        public bool GetCurrentSizeByID(uint unCurrentID, ref int dwWidth, ref int dHeight)
        {
            try
            {
                lock (browserLock)
                {
                    var w = GetWebObj(unCurrentID);
                    if (w == null) return false;
                    w.GetCurrentSize(ref dwWidth, ref dHeight);
                    return true;
                }
            }
            catch { return false; }
        }
        public bool StopRuntime()
        {
            try
            {
                lock (browserLock)
                {
                    // With browsers listed, each one's StopRuntime is called, last first, with
                    // failures ignored; with none, CEF is shut down directly if it was
                    // initialized.
                    if (Browserlist.Count > 0)
                    {
                        for (int i = Browserlist.Count - 1; i >= 0; i--) { try { Browserlist[i].StopRuntime(); } catch { } }                        
                    }
                    else {

                        try
                        {
                            if (global::CefSharp.Cef.IsInitialized)
                            {
                                global::CefSharp.Cef.Shutdown();
                            }
                        }
                        catch { }
                    }
                    // Waits 500 ms after the stop calls before the dispatchers are shut down.
                    Thread.Sleep(500);
                    //釋放掉WEB物件
                    for (int i = Browserlist.Count - 1; i >= 0; i--)
                    {
                        // Each Shutdown blocks until that control's queued work has drained; if
                        // one throws, the loop stops, the remaining entries stay listed and the
                        // method returns false.
                        Browserlist[i].dispatcher.Shutdown();
                        Browserlist[i].dispatcher = null;
                        Browserlist[i]=null;
                        Browserlist.RemoveAt(i);
                    }
                }
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Unlike the other forwarding methods, this one takes no lock around the lookup or the
        /// call.
        /// </summary>
        public bool SendMouseEvent(uint unCurrentID, double x, double y, int clickCount, int type, object obj = null)
        {
            try
            {
                var w = GetWebObj(unCurrentID);
                if (w == null) return false;
                w.SendMouseEvent(x, y, clickCount, type, obj);
                return true;
            }
            catch { }
            return false;
        }
        CefSharpControl GetWebObj(uint unCurrentID)
        {
            try
            {
                // An ID of 0 never matches, so it always yields null; with duplicate IDs the
                // earliest-listed control wins.
                return Browserlist.Where(x => x.wInfo.unCurrentID > 0 && x.wInfo.unCurrentID == unCurrentID).FirstOrDefault();
            }
            catch (Exception) { }
            return null;
        }


        /// <summary>
        /// Does the same as ForceToRefreshInfo for the given ID.
        /// </summary>
        public bool ForceToRefreshAllWebVideoInfo(uint unCurrentID)
        {
            try
            {
                lock (browserLock)
                {
                    var w = GetWebObj(unCurrentID);
                    if (w == null) return false;
                    return w.ForceToRefreshInfo();
                }
            }
            catch { return false; }
        }

        private int Y = -1;
        object oLock = new object();
    }
}
