// Stand-in for the engine's web requests (UnityEngine.Networking) as the project uses them: an
// audio clip request for a LOCAL file (a path or a file:// uri). The network is a host part, so
// any other address fails as a network error. The file is read when the request is sent, and the
// operation is done at once; a missing file fails with isNetworkError and an error text. The
// clip is made by the core's AudioClip.FromFile (a wav file's length from its header, others 0).
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private readonly DownloadHandlerAudioClip m_Handler;
        private bool m_Sent;
        private bool m_Disposed;

        internal UnityWebRequest(string url, DownloadHandlerAudioClip handler)
        {
            this.url = url;
            m_Handler = handler;
        }

        public string url { get; }

        public bool isNetworkError { get; private set; }

        public bool isHttpError { get; private set; }

        public string error { get; private set; }

        internal DownloadHandlerAudioClip downloadHandler => m_Handler;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException(nameof(UnityWebRequest));
            }
            if (m_Sent)
            {
                throw new InvalidOperationException("This request was sent before; a request is sent only once.");
            }
            m_Sent = true;
            string path = LocalPath(url);
            if (path == null)
            {
                Fail("Only local files can be requested here, not " + url);
            }
            else if (!File.Exists(path))
            {
                Fail("No file at " + path);
            }
            else
            {
                try
                {
                    m_Handler.audioClip = AudioClip.FromFile(path);
                }
                catch (IOException e)
                {
                    Fail("Cannot read " + path + ": " + e.Message);
                }
                catch (UnauthorizedAccessException e)
                {
                    Fail("Cannot read " + path + ": " + e.Message);
                }
            }
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        public void Dispose()
        {
            m_Disposed = true;
        }

        private void Fail(string message)
        {
            isNetworkError = true;
            error = message;
        }

        /// <summary>The local file a path or file:// uri names; null for any other address.</summary>
        private static string LocalPath(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }
            if (address.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                return new Uri(address).LocalPath;
            }
            if (Path.IsPathRooted(address) || !Uri.TryCreate(address, UriKind.Absolute, out _))
            {
                return Path.GetFullPath(address);
            }
            return null;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, new DownloadHandlerAudioClip());
        }
    }

    public class DownloadHandlerAudioClip
    {
        internal DownloadHandlerAudioClip()
        {
        }

        internal AudioClip audioClip { get; set; }

        /// <summary>The clip a finished request loaded; null when it failed or was not sent.</summary>
        public static AudioClip GetContent(UnityWebRequest www)
        {
            return www.downloadHandler.audioClip;
        }
    }
}
