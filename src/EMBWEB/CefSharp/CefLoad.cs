/*
 * Implements CefSharp's load callbacks. Main-frame navigation starts are written to the console,
 * and each finished frame load is passed to OnLoadEndEvent with its browser, frame and HTTP status
 * code. Loading-state changes and load errors are ignored.
 */
using CefSharp;
using System;
using System.Security.Cryptography.X509Certificates;

namespace Controllayer.EMBWEB.CefSharp
{
    class CefLoad : ILoadHandler
    {
        public OnLoadEndEventHandler OnLoadEndEvent { private get; set; }

        public void OnLoadingStateChange(IWebBrowser chromiumWebBrowser, LoadingStateChangedEventArgs loadingStateChangedArgs)
        {
           
        }

        public void OnFrameLoadStart(IWebBrowser chromiumWebBrowser, FrameLoadStartEventArgs frameLoadStartArgs)
        {
            // Child frames are skipped, so only top-level navigations are logged.
            if (frameLoadStartArgs.Frame.IsMain)
            {
                Console.WriteLine("START: {0}", frameLoadStartArgs.Url);
            }
        }

        public void OnFrameLoadEnd(IWebBrowser chromiumWebBrowser, FrameLoadEndEventArgs frameLoadEndArgs)
        {
          
            OnLoadEndEvent(frameLoadEndArgs.Browser, frameLoadEndArgs.Frame, frameLoadEndArgs.HttpStatusCode);
          
        }

        public void OnLoadError(IWebBrowser chromiumWebBrowser, LoadErrorEventArgs loadErrorArgs)
        {
           
        }
    }
}
