/*
 * GetContentWhenReady creates the WWW and registers the file with FileLoader, which polls IsDone
 * each frame and then reads GetError and GetContent; those two need the WWW, so they must not be
 * called before GetContentWhenReady or after Clear.
 */
using UnityEngine;

namespace Dylib.File
{
    /// <summary>
    /// A file read through WWW: a local file (file://, jar:file://) or an HTTP address.
    /// </summary>
    public class WWWFile : IFile
    {
        protected string m_url;
        protected WWW m_www;
        //kept after Clear, the loader still reads it
        private float m_progress;

        public WWWFile(string url)
        {
            m_url = url;
        }

        public void GetContentWhenReady(FileCallback onComplete, FileCallback onFault = null, object param1 = null, object param2 = null, object param3 = null)
        {
            m_www = new WWW(m_url);
            FileLoader.instance.Load(this, onComplete, onFault, param1, param2, param3);
        }

        public WWW GetWWW()
        {
            return m_www;
        }

        public string GetUrl()
        {
            return m_url;
        }

        public virtual object GetContent()
        {
            return m_www.bytes;
        }

        public float GetProgress()
        {
            // After Clear the WWW is gone, so the progress saved there answers; before the load
            // starts it is 0.
            return m_www != null ? m_www.progress : m_progress;
        }

        public bool IsDone()
        {
            return m_www != null && m_www.isDone;
        }

        public string GetError()
        {
            return m_www.error;
        }

        public void Clear()
        {
            if (m_www != null)
            {
                // Saved before Dispose so GetProgress still answers once the WWW is released.
                m_progress = m_www.progress;
                m_www.Dispose();
                m_www = null;
            }
        }
    }
}
