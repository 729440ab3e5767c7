/*
 * Implements CefSharp's lifespan callbacks by passing browser creation, close requests and the
 * before-close notice to delegates that the host assigns. When no close delegate is set, closing
 * falls back to CEF's default. Popup requests are always refused.
 */
using CefSharp;
using System.Security.Cryptography.X509Certificates;

namespace Controllayer.EMBWEB.CefSharp
{
    public class CefLifeSpanHandler : ILifeSpanHandler
    {
        public delegate void AfterCreatedEventHandler(IWebBrowser chromiumWebBrowser, IBrowser browser);
        public delegate bool DoCloseEventHandler(IWebBrowser chromiumWebBrowser, IBrowser browser);
        public delegate void OnBeforeCloseEventHandler(IWebBrowser chromiumWebBrowser, IBrowser browser);
        public delegate bool OnBeforePOPEventHandler(IWebBrowser chromiumWebBrowser, IBrowser browser);
        /// <summary>
        /// The setters are public and the getters private, so callers can assign these handlers but
        /// only this class invokes them.
        /// </summary>
        public AfterCreatedEventHandler AfterCreatedEvent { private get; set; }
        public DoCloseEventHandler DoCloseEvent { private get; set; }
        public OnBeforeCloseEventHandler OnBeforeCloseEvent { private get; set; }
        public OnBeforePOPEventHandler OnBeforePopupEvent { private get; set; }
        public void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            AfterCreatedEvent(chromiumWebBrowser, browser);
        }

        public bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            // Without a DoCloseEvent handler this returns false, which in CEF lets the close
            // continue normally.
            bool bflag = DoCloseEvent == null ? false : DoCloseEvent(chromiumWebBrowser, browser);

            return bflag;
        }

        public void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            if (OnBeforeCloseEvent != null)
            {
                OnBeforeCloseEvent(chromiumWebBrowser, browser);
            }
        }


        public bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            // Returning true tells CefSharp to cancel the popup, so no new browser is created and
            // newBrowser stays null.
            newBrowser = null;
            return true;
        }
    }
}
