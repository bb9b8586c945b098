// Stand-in for UnityEngine.Networking (UnityWebRequest, UnityWebRequestTexture, DownloadHandler,
// DownloadHandlerTexture, UnityWebRequestAsyncOperation): only file:// URLs are served, from disk;
// every other host is unreachable. A sent request is complete, so a coroutine resumes next frame.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        internal const string CannotConnect = "Cannot connect to destination host";
        internal const string CannotResolve = "Cannot resolve destination host";

        internal readonly string url;
        internal bool sent;
        bool m_IsNetworkError;
        string m_Error;
        readonly DownloadHandler m_DownloadHandler;

        internal UnityWebRequest(string url, DownloadHandler handler)
        {
            this.url = url;
            m_DownloadHandler = handler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, new DownloadHandler());
        }

        public bool isNetworkError
        {
            get { return m_IsNetworkError; }
        }

        public bool isHttpError
        {
            // Always false in this stub, because only local files are served; Unity sets it when
            // the response status is 400 or above.
            get { return false; }
        }

        public string error
        {
            get { return m_Error; }
        }

        public DownloadHandler downloadHandler
        {
            get { return m_DownloadHandler; }
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
            }
            sent = true;
            string path = LocalPath(url);
            if (path == null)
            {
                Fail(CannotResolve);
            }
            else if (!File.Exists(path))
            {
                Fail(CannotConnect);
            }
            else
            {
                try
                {
                    m_DownloadHandler.data = File.ReadAllBytes(path);
                }
                catch (Exception)
                {
                    Fail(CannotConnect);
                }
            }
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        /// <summary>Releases the request; the stand-in holds nothing native.</summary>
        public void Dispose()
        {
        }

        void Fail(string message)
        {
            m_IsNetworkError = true;
            m_Error = message;
            m_DownloadHandler.data = null;
        }

        /// <summary>The file path of a file:// URL ("file:///abs/path"), or null for any other scheme.</summary>
        internal static string LocalPath(string url)
        {
            const string scheme = "file://";
            if (url == null || !url.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return url.Substring(scheme.Length);
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, new DownloadHandlerTexture());
        }
    }

    public class DownloadHandler
    {
        /// <summary>The downloaded bytes (null before the request is sent or after an error).</summary>
        internal byte[] data;

        internal DownloadHandler()
        {
        }

        public string text
        {
            get { return data == null ? null : TextAsset.Decode(data); }
        }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        [NonSerialized]
        Texture2D m_Texture;
        [NonSerialized]
        bool m_Decoded;

        internal DownloadHandlerTexture()
        {
        }

        /// <summary>The decoded texture (the same one on every call); null when the data is not an image.</summary>
        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (www == null)
            {
                throw new ArgumentNullException(nameof(www));
            }
            if (!(www.downloadHandler is DownloadHandlerTexture handler))
            {
                throw new InvalidOperationException("The UnityWebRequest has no DownloadHandlerTexture.");
            }
            if (!handler.m_Decoded && handler.data != null)
            {
                handler.m_Decoded = true;
                handler.m_Texture = Texture2D.FromPng(handler.data, "");
            }
            return handler.m_Texture;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation()
        {
        }
    }
}
