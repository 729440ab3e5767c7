/*
 * A WPF window that hosts a browser, opens the Twitch token URL built from the client id when it
 * loads, and checks each navigation for an access token carried in the URL fragment. When a
 * fragment holds access_token, the value is parsed out and stored, and the window closes. A caller
 * can then read AccessToken after the window is gone, where an empty string means no token
 * arrived. A message hook on the browser also closes the window when the browser's native window
 * is destroyed, so the dialog never outlives its browser.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Web;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Controllayer.STREAM_API
{
    /// <summary>
    /// StreamWebBrowser.xaml 的互動邏輯
    /// </summary>
    public partial class StreamWebBrowser : Window
    {
        private STREAM_SERVICE m_eStreamService;
        /// <summary>
        /// The token URL with the client id filled in, kept from Window_Loaded for the life of the
        /// window.
        /// </summary>
        private string m_strNagtiveURL = string.Empty;
        private string m_strAccessToken = string.Empty;

        public StreamWebBrowser()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 取得存取權杖
        /// </summary>
        public string AccessToken
        {
            get
            {
                return m_strAccessToken;
            }
        }

        private void StreamWeb_LoadCompleted(object sender, NavigationEventArgs e)
        {

        }

        /// <summary>
        /// Runs after every completed navigation, including redirects, so the token is caught on
        /// whichever page the service finally sends back.
        /// </summary>
        private void StreamWeb_Navigated(object sender, NavigationEventArgs e)
        {
            string strFragment = e.Uri.Fragment;
            // Both checks are needed because the token is expected only in the fragment, and a
            // fragment without '#' would not parse the way the next lines assume.
            if (strFragment.Contains("access_token") && strFragment.Contains("#"))
            {
                // Only the first '#' is replaced with '?', because ParseQueryString drops a
                // leading '?' but would keep '#' in the first key; "#access_token=abc&scope=x"
                // becomes "?access_token=abc&scope=x", so Get("access_token") returns "abc".
                strFragment = new Regex("#").Replace(strFragment, "?", 1);
                m_strAccessToken = HttpUtility.ParseQueryString(strFragment).Get("access_token");
                Close();
            }
        }

        /// <summary>
        /// Hooked into the browser's window messages; returning IntPtr.Zero without setting handled
        /// leaves every message to normal processing.
        /// </summary>
        private System.IntPtr webBrowser_MessageHook(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            // WM_NCDESTROY = &H82
            if (msg == 130)
            {
                Close();
            }

            return IntPtr.Zero;
        }

        private void DeleteCookie()
        {
            // Writes c_user with an expiry one day in the past, so the browser drops any stored
            // value for the .twitch.tv domain.
            string strCookies = String.Format("c_user=; expires={0:R}; path=/; domain=.twitch.tv", DateTime.UtcNow.AddDays(-1).ToString("R"));
            System.Windows.Application.SetCookie(new Uri(string.Format(ControllayerConstance.TWITCH_API_GET_TOKEN_URL, ControllayerConstance.TWITCH_CLIENT_ID)), strCookies);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The hook is attached before the first navigation, so a destroyed browser window
            // closes the dialog even while the page is still loading.
            StreamWeb.MessageHook += new HwndSourceHook(webBrowser_MessageHook);

            m_strNagtiveURL = string.Format(ControllayerConstance.TWITCH_API_GET_TOKEN_URL, ControllayerConstance.TWITCH_CLIENT_ID);
            StreamWeb.Navigate(m_strNagtiveURL);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }
    }
}
