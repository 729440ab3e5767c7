/*
 * Sends analytics events to the GA4 Measurement Protocol endpoint. send serializes a JSON object
 * and queues the POST on a dispatcher, off the caller's thread. Post then builds the URL with the
 * measurement ID and API secret and logs any failure.
 */
using System;
using Controllayer.EMBWEB;
using Controllayer.StreamPlug;
using InfoTracker;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Controllayer.USER_COLLECT_API
{
    public static class Ga4Sender
    {
        #region GA4 Measurement Protocol
        public const string GA4_URL = "https://www.google-analytics.com/mp/collect";
        public const string GA4_MEASUREMENT_ID = "G-0000000000";
        public const string GA4_API_SECRET = "YOUR_GA4_API_SECRET";

        // HKCU\SOFTWARE\DorteRo\RECentral 3, value Ga4Url: the endpoint when it is not GA4_URL
        public const string REG_GA4_URL = "Ga4Url";
        #endregion

        /// <summary>
        /// Nothing is sent while this is false.
        /// </summary>
        public static bool bIsAccesstoUse = false;
        public static SimpleDispatcher sendingDispatcher = new SimpleDispatcher();

        public static void send(JObject objJson)
        {
            if (!bIsAccesstoUse || objJson == null)
            {
                return;
            }

            // The object is serialized now, so later edits to objJson do not change what gets
            // posted.
            string strBody = objJson.ToString(Formatting.None);
            sendingDispatcher.PostTask(() => Post(strBody));
        }

        private static void Post(string strBody)
        {
            // The endpoint comes from the registry, or is GA4_URL when that value is blank. The
            // measurement ID and secret are then added as query parameters.
            string strUrl = CControllayer.Read<string>(REG_GA4_URL);
            if (string.IsNullOrWhiteSpace(strUrl))
            {
                strUrl = GA4_URL;
            }
            strUrl = string.Format("{0}?measurement_id={1}&api_secret={2}", strUrl, GA4_MEASUREMENT_ID, GA4_API_SECRET);

            string strResult, strError;
            if (PostGetTool.Post(strUrl, strBody, null, out strResult, out strError, true, false) != 0)
            {
                CAVerDebug.Log("[Ga4Sender] send fail: {0}", strError);
            }
        }
    }
}
