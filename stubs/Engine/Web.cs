// Stand-in for the game engine's (Unity's) WWW download: a real HTTP request (System.Net, so
// through the http_proxy setting) made off the main thread; a coroutine that yields it waits
// until it is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly string url;
        volatile bool done;
        string failure;
        byte[] body = new byte[0];

        public WWW(string url) : this(url, null, null) { }

        /// <summary>A GET without post data, a POST with it.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            ThreadPool.QueueUserWorkItem(_ => Fetch(postData, headers));
        }

        void Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers) request.Headers[h.Key] = h.Value;
                if (postData != null)
                {
                    request.Method = "POST";
                    using (Stream s = request.GetRequestStream()) s.Write(postData, 0, postData.Length);
                }
                using (WebResponse response = request.GetResponse()) body = Read(response);
            }
            catch (WebException e) when (e.Response is HttpWebResponse r)
            {
                failure = (int)r.StatusCode + " " + r.StatusDescription;
                body = Read(r);
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            done = true;
        }

        static byte[] Read(WebResponse response)
        {
            using (MemoryStream m = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(m);
                return m.ToArray();
            }
        }

        public bool isDone { get { return done; } }

        /// <summary>Null on success, else the status or the failure.</summary>
        public string error { get { return failure; } }

        public byte[] bytes { get { return body; } }

        public string text { get { return Encoding.UTF8.GetString(body); } }

        /// <summary>A new texture named after the URL, holding the bytes.</summary>
        public Texture2D texture { get { return new Texture2D(0, 0) { name = url, bytes = body }; } }

        public override bool keepWaiting { get { return !done; } }
    }
}
