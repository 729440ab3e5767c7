/*
 * Static helpers that send one HTTP request through HttpWebRequest and return the response body as
 * a string. Every method sets its out strings to empty first, runs the whole exchange inside one
 * try, and turns any exception into an error message naming the method, the URL and, for POSTs,
 * the parameters. Callers therefore test the return value rather than catch exceptions. Post
 * overloads encode a body as ASCII or UTF-8 and wait up to 10 seconds, Get overloads wait with no
 * limit, and overloads taking a token add a Bearer Authorization header. PostFiles writes a
 * multipart/form-data body of text fields followed by the file streams described by PostFileInfo.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

namespace Controllayer.StreamPlug
{
    class PostGetTool
    {
        /// <summary>
        /// Sends parame.ToString() as the form body and returns 0 on success or -1 on any failure.
        /// The collection must therefore be one whose ToString yields encoded query text, such as
        /// the one returned by HttpUtility.ParseQueryString; a plain NameValueCollection gives its
        /// type name instead.
        /// </summary>
        public static int Post(string targetUrl, NameValueCollection parame, IWebProxy proxy, out string strResultString, out string strErrorMessage, bool bIsASCII = true, string strUserAgent = "libcurl-agent/1.0")
        {
            int nResult = -1;
            strErrorMessage = "";
            strResultString = "";
            try
            {
                // ASCII turns every non-ASCII character into '?', so pass bIsASCII false for text
                // like "é", which becomes 2 bytes in UTF-8. The byte array, not the string length,
                // sets ContentLength.
                byte[] data = (bIsASCII) ? Encoding.ASCII.GetBytes(parame.ToString()) : Encoding.UTF8.GetBytes(parame.ToString());
                HttpWebRequest webRequest = WebRequest.Create(targetUrl) as HttpWebRequest;
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";

                if (!string.IsNullOrEmpty(strUserAgent))
                {
                    webRequest.UserAgent = strUserAgent;
                }

                if (proxy != null)
                {
                    webRequest.Proxy = proxy;
                }

                // 10000 ms means 10 seconds for getting the request stream and for the response.
                webRequest.Timeout = 10000;
                // ContentLength has to be set before GetRequestStream and must match the bytes
                // written, or the request fails.
                webRequest.ContentLength = data.Length;
                // The request stream is disposed before GetResponse, which completes the body that
                // the response waits on.
                using (Stream sendStream = webRequest.GetRequestStream())
                {
                    sendStream.Write(data, 0, data.Length);
                }

                using (var responseStream = webRequest.GetResponse() as HttpWebResponse)
                using (var streamReader = new StreamReader(responseStream.GetResponseStream()))
                {
                    strResultString = streamReader.ReadToEnd();
                }

                // Reached only when sending and reading both succeed; an HTTP error status makes
                // GetResponse throw a WebException, which leaves -1.
                nResult = 0;
            }
            catch (Exception ex)
            {
                strErrorMessage = "Post\r\n targetUrl=" + targetUrl + "\r\n parame=" + parame + "\r\n ex:" + ex.Message;
            }
            return nResult;
        }

        /// <summary>
        /// Same flow as the collection overload, but the body is the given string, and bIsJsonData
        /// switches the content type to application/json.
        /// </summary>
        public static int Post(string targetUrl, string parame, IWebProxy proxy, out string strResultString, out string strErrorMessage, bool bIsJsonData = false, bool bIsASCII = true, string strUserAgent = "libcurl-agent/1.0")
        {
            int nResult = -1;
            strErrorMessage = "";
            strResultString = "";
            try
            {
                byte[] data = (bIsASCII) ? Encoding.ASCII.GetBytes(parame.ToString()) : Encoding.UTF8.GetBytes(parame.ToString());
                var webRequest = WebRequest.Create(targetUrl) as HttpWebRequest;
                webRequest.Method = "POST";
                webRequest.ContentType = (bIsJsonData) ? "application/json" : "application/x-www-form-urlencoded";

                if (!string.IsNullOrEmpty(strUserAgent))
                {
                    webRequest.UserAgent = strUserAgent;
                }

                if (proxy != null)
                {
                    webRequest.Proxy = proxy;
                }

                webRequest.Timeout = 10000;
                webRequest.ContentLength = data.Length;
                using (Stream sendStream = webRequest.GetRequestStream())
                {
                    sendStream.Write(data, 0, data.Length);
                }

                using (var responseStream = webRequest.GetResponse() as HttpWebResponse)
                using (var streamReader = new StreamReader(responseStream.GetResponseStream()))
                {
                    strResultString = streamReader.ReadToEnd();
                }

                nResult = 0;
            }
            catch (Exception ex)
            {
                strErrorMessage = "Post\r\n targetUrl=" + targetUrl + "\r\n parame=" + parame + "\r\n ex:" + ex.Message;
            }

            return nResult;
        }

        /// <summary>
        /// Adds "Bearer " plus strAccessToken as the Authorization header; an empty token still
        /// sends the header with nothing after the space.
        /// </summary>
        public static int Post(string targetUrl, string strAccessToken, string parame, IWebProxy proxy, out string strResultString, out string strErrorMessage, bool bIsJsonData = false, bool bIsASCII = true, string strUserAgent = "libcurl-agent/1.0")
        {
            int nResult = -1;
            strErrorMessage = "";
            strResultString = "";
            try
            {
                byte[] data = (bIsASCII) ? Encoding.ASCII.GetBytes(parame.ToString()) : Encoding.UTF8.GetBytes(parame.ToString());
                var webRequest = WebRequest.Create(targetUrl) as HttpWebRequest;
                webRequest.Method = "POST";
                webRequest.ContentType = (bIsJsonData) ? "application/json" : "application/x-www-form-urlencoded";

                if (!string.IsNullOrEmpty(strUserAgent))
                {
                    webRequest.UserAgent = strUserAgent;
                }

                webRequest.Headers.Add("Authorization", "Bearer " + strAccessToken);
                if (proxy != null)
                {
                    webRequest.Proxy = proxy;
                }

                webRequest.Timeout = 10000;
                webRequest.ContentLength = data.Length;
                using (Stream sendStream = webRequest.GetRequestStream())
                {
                    sendStream.Write(data, 0, data.Length);
                }

                using (var responseStream = webRequest.GetResponse() as HttpWebResponse)
                using (var streamReader = new StreamReader(responseStream.GetResponseStream()))
                {
                    strResultString = streamReader.ReadToEnd();
                }

                nResult = 0;
            }
            catch (Exception ex)
            {
                strErrorMessage = "Post\r\n targetUrl=" + targetUrl + "\r\n parame=" + parame + "\r\n ex:" + ex.Message;
            }

            return nResult;
        }

        /// <summary>
        /// Sends no body and sets the user agent here, so only strContentType can be changed.
        /// </summary>
        public static int Get(string targetUrl, IWebProxy proxy, out string strResultString, out string strErrorMessage, string strContentType = "application/x-www-form-urlencoded")
        {
            int nResult = -1;
            strErrorMessage = "";
            strResultString = "";
            try
            {
                var webRequest = WebRequest.Create(targetUrl) as HttpWebRequest;
                webRequest.Method = "GET";
                webRequest.ContentType = strContentType;
                webRequest.UserAgent = "libcurl-agent/1.0";
                // -1 makes the request wait indefinitely, unlike the 10-second Post overloads.
                webRequest.Timeout = -1;
                if (proxy != null)
                {
                    webRequest.Proxy = proxy;
                }

                using (var responseStream = webRequest.GetResponse() as HttpWebResponse)
                using (var streamReader = new StreamReader(responseStream.GetResponseStream()))
                {
                    strResultString = streamReader.ReadToEnd();
                }

                nResult = 0;
            }
            catch (Exception ex)
            {
                strErrorMessage = "Get\r\n targetUrl=" + targetUrl + "\r\n ex:" + ex.Message;
            }

            return nResult;
        }

        /// <summary>
        /// Unlike the other Get, it sets no user agent, and it leaves the content type unset when
        /// strContentType is null, empty or whitespace.
        /// </summary>
        public static int Get(string targetUrl, string strAccessToken, IWebProxy proxy, out string strResultString, out string strErrorMessage, string strContentType = "application/x-www-form-urlencoded")
        {
            int nResult = -1;
            strErrorMessage = "";
            strResultString = "";
            try
            {
                var webRequest = WebRequest.Create(targetUrl) as HttpWebRequest;
                webRequest.Method = "GET";
                webRequest.Headers.Add("Authorization", "Bearer " + strAccessToken);

                if (! string.IsNullOrWhiteSpace(strContentType))
                {
                    webRequest.ContentType = strContentType;
                }

                webRequest.Timeout = -1;
                if (proxy != null)
                {
                    webRequest.Proxy = proxy;
                }

                using (var responseStream = webRequest.GetResponse() as HttpWebResponse)
                using (var streamReader = new StreamReader(responseStream.GetResponseStream()))
                {
                    strResultString = streamReader.ReadToEnd();
                }

                nResult = 0;
            }
            catch (Exception ex)
            {
                strErrorMessage = "Get\r\n targetUrl=" + targetUrl + "\r\n ex:" + ex.Message;
            }

            return nResult;
        }

        /// <summary>
        /// Returns true or false rather than 0 or -1, with the same empty-string and error-message
        /// rules as the other helpers.
        /// </summary>
        public static bool PostFiles(string targetUrl, IEnumerable<PostFileInfo> filesList, NameValueCollection parame, IWebProxy proxy, out string strResultString, out string strErrorMessage)
        {
            bool bReturn = false;
            strResultString = "";
            strErrorMessage = "";
            try
            {
                WebRequest request = WebRequest.Create(targetUrl);
                request.Method = "POST";
                // The boundary ends in the current tick count in hexadecimal, so it varies from
                // call to call.
                var boundary = "----WebKitFormBoundaryr" + DateTime.Now.Ticks.ToString("x", NumberFormatInfo.InvariantInfo);
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                // The header carries the bare boundary, while each delimiter in the body is "--"
                // plus the boundary; the closing delimiter adds a trailing "--".
                boundary = "--" + boundary;
                if (proxy != null)
                {
                    request.Proxy = proxy;
                }

                request.Timeout = -1;
                using (var requestStream = request.GetRequestStream())
                {
                    byte[] buffer;
                    // All text fields are written before any file part, each as a delimiter line,
                    // a Content-Disposition header, a blank line, and the UTF-8 value followed by
                    // a newline.
                    foreach (string key in parame.Keys)
                    {
                        buffer = Encoding.ASCII.GetBytes(boundary + Environment.NewLine);
                        requestStream.Write(buffer, 0, buffer.Length);
                        // The newline appears twice ({1}{1}) to end the header and then leave the
                        // blank line that separates it from the value.
                        buffer = Encoding.ASCII.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"{1}{1}", key, Environment.NewLine));
                        requestStream.Write(buffer, 0, buffer.Length);
                        buffer = Encoding.UTF8.GetBytes(parame[key] + Environment.NewLine);
                        requestStream.Write(buffer, 0, buffer.Length);
                    }

                    foreach (var fileItem in filesList)
                    {
                        buffer = Encoding.ASCII.GetBytes(boundary + Environment.NewLine);
                        requestStream.Write(buffer, 0, buffer.Length);
                        // The header is UTF-8 encoded, so non-ASCII field or file names keep their
                        // characters, while the boundary and Content-Type lines stay ASCII.
                        buffer = Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"{2}", fileItem.Name, fileItem.Filename, Environment.NewLine));
                        requestStream.Write(buffer, 0, buffer.Length);
                        buffer = Encoding.ASCII.GetBytes(string.Format("Content-Type: {0}{1}{1}", fileItem.ContentType, Environment.NewLine));
                        requestStream.Write(buffer, 0, buffer.Length);

                        // Copies from the stream's current position to its end; the stream is
                        // neither rewound nor disposed here, so the caller positions and closes
                        // it.
                        fileItem.StreamPipe.CopyTo(requestStream);
                        buffer = Encoding.ASCII.GetBytes(Environment.NewLine);
                        requestStream.Write(buffer, 0, buffer.Length);
                    }

                    // Written with no trailing newline, it marks the end of the multipart body.
                    var boundaryBuffer = Encoding.ASCII.GetBytes(boundary + "--");
                    requestStream.Write(boundaryBuffer, 0, boundaryBuffer.Length);
                }

                using (var responseStream = request.GetResponse() as HttpWebResponse)
                using (var streamReader = new StreamReader(responseStream.GetResponseStream()))
                {
                    strResultString = streamReader.ReadToEnd();
                }

                bReturn = true;
            }
            catch (Exception ex)
            {
                strErrorMessage = "PostFiles\r\n targetUrl=" + targetUrl + "\r\n parame=" + parame + "\r\n ex:" + ex.Message;
            }

            return bReturn;
        }
    }

    /// <summary>
    /// Describes one file part for PostFiles, and the constructor defaults ContentType to
    /// application/octet-stream when the caller sets none.
    /// </summary>
    public class PostFileInfo
    {
        public PostFileInfo()
        {
            ContentType = "application/octet-stream";
        }

        /// <summary>
        /// Written as the form field name in the part's Content-Disposition header.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Written as the filename in the same header, encoded as UTF-8.
        /// </summary>
        public string Filename
        {
            get;
            set;
        }

        public string ContentType
        {
            get;
            set;
        }

        /// <summary>
        /// The data source for the part, read by PostFiles from its current position to the end.
        /// </summary>
        public Stream StreamPipe
        {
            get;
            set;
        }
    }

}
