/*
 * Queries the HamQTH web service by streaming its XML replies with XmlTextReader and flattening
 * them into the static HamQTHdata dictionary, with the element name as key and its text as value.
 * GetSessionID fetches a session ID on a background thread and stores it in
 * StaticData.hamQTHsessionID. CallSearch joins that thread when it has no usable ID, then looks up
 * a callsign with it. DXCC_Search needs no login and fills the same dictionary, so each search
 * clears the results of the one before.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using System.Threading;

namespace ValmeZo.GetExternalData
{
    internal static class HamQTH
    {
        private static string url = "";
        internal static string CallsignDetails { get; set; }
        internal static string PicBox { get; set; }
        public static string ausgabe = "";
        public static ArrayList infolist = new ArrayList();
        public static Dictionary<string, string> HamQTHdata = new Dictionary<string, string>();

        /// <summary>
        /// Returns the already started thread so a caller can Join it and then read
        /// StaticData.hamQTHsessionID. The local url shadows the static field, which stays
        /// untouched.
        /// </summary>
        public static Thread GetSessionID(string OwnCallSign, string OwnPassword)
        {
            string url = "https://www.hamqth.com/xml.php?u=" + OwnCallSign + "&p=" + OwnPassword;
            
            // Set for each element: false under session_id and true under any other element, so
            // the text that follows is either stored as the session ID or shown in a "Not found!"
            // box.
            bool error = false;

            Thread tdGetSessionID = new Thread(new ThreadStart(delegate ()
            {
                // A background thread, so a pending request does not keep the process alive on
                // exit.
                Thread.CurrentThread.IsBackground = true;

                try
                {
                    using (XmlTextReader sessionIdReader = new XmlTextReader(url))
                    {
                        sessionIdReader.DtdProcessing = DtdProcessing.Ignore;

                        while (sessionIdReader.Read())
                        {
                            switch (sessionIdReader.NodeType)
                            {
                                case XmlNodeType.Element:
                                    if (sessionIdReader.Name == "session_id")
                                    {
                                        error = false;
                                    }
                                    else
                                    {
                                        error = true;
                                    }
                                    break;
                                case XmlNodeType.Text:
                                    if (error)
                                    {
                                        MessageBox.Show(sessionIdReader.Value.ToString(), "Not found!",
                                        MessageBoxButton.OK, MessageBoxImage.Information);
                                    }

                                    else
                                    {
                                        StaticData.hamQTHsessionID = sessionIdReader.Value;
                                    }
                                    break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure, such as no network or malformed XML, leaves the marker "ERROR",
                    // which CallSearch treats like a missing ID and answers by requesting a new
                    // one.
                    StaticData.hamQTHsessionID = "ERROR";
                }
                return;
            }));
            tdGetSessionID.Start();
            return tdGetSessionID;
        }

        public static void DXCC_Search(string s_call)
        {
            string element = string.Empty;

            // DXCC lookups take only the callsign, with no session ID.
            url = "https://www.hamqth.com/dxcc.php?callsign=" + s_call;
            HamQTHdata.Clear();
            using (XmlTextReader xmlReader = new XmlTextReader(url))
            {
                xmlReader.DtdProcessing = DtdProcessing.Ignore;

                while (xmlReader.Read())
                {
                    XmlNodeType nType = xmlReader.NodeType;
                    // element as dictionary key = tag Name
                    // text as dictionary value = tag value 

                    switch (nType)
                    {
                        case XmlNodeType.Element:
                            // test for error-tag = call not found
                            if (xmlReader.Name == "error")
                            {
                                HamQTHdata.Add("Error", "Call not found");
                            }
                            else
                            {
                                element = xmlReader.Name;
                            }
                            break;
                        case XmlNodeType.Text:
                            // The indexer overwrites, so a repeated element name keeps only its
                            // last text instead of throwing.
                            HamQTHdata[element] = xmlReader.Value.ToString();
                            break;
                    }
                }
            }
        }

        public static void CallSearch(string sessionID, string s_call, string owncall, string ownpw)
        {
            string element = string.Empty;

            // Without both stored credentials no session can be requested, so the search is
            // refused with a hint to fill them in under settings.
            if(!string.IsNullOrEmpty(owncall) && ! string.IsNullOrEmpty(ownpw))
            {
                // An empty ID or the "ERROR" marker triggers a blocking fetch. Join waits for the
                // login thread, and only then is the fresh value, possibly "ERROR" again, read
                // from StaticData.
                if (string.IsNullOrEmpty(sessionID) || sessionID == "ERROR")
                {
                    GetSessionID(owncall, ownpw).Join();
                    sessionID = StaticData.hamQTHsessionID;
                }

                url = "https://www.hamqth.com/xml.php?id=" + sessionID
                                    + "&callsign=" + s_call
                                    + "&prg=HamCallSearch";
                HamQTHdata.Clear();
                try
                {
                    using (XmlTextReader xmlReader = new XmlTextReader(url))
                    {
                        xmlReader.DtdProcessing = DtdProcessing.Ignore;

                        while (xmlReader.Read())
                        {
                            switch (xmlReader.NodeType)
                            {
                                case XmlNodeType.Element:
                                    // test for error-tag => call not found
                                    if (xmlReader.Name == "error")
                                    {
                                        // An unknown callsign is marked by the key "Error" rather
                                        // than by an exception.
                                        HamQTHdata.Add("Error", "Call not found");
                                    }
                                    else
                                    {
                                        element = xmlReader.Name;
                                    }
                                    break;
                                case XmlNodeType.Text:
                                    // Unlike DXCC_Search, this uses Add, which throws on a
                                    // repeated element name. The catch below then shows the error,
                                    // and HamQTHdata keeps what was read before the repeat.
                                    HamQTHdata.Add(element, xmlReader.Value.ToString());
                                    break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "HamQTH error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            } else
                MessageBox.Show("Please enter your callsign and password for HamQTH in 'settings' if you want to use the detailed call search",
                    "Missing credentials.", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
