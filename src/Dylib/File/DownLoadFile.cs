/*
 * GetContentWhenReady queues DownLoad on a pool thread and registers the file with FileLoader,
 * whose main-thread Update polls IsDone and then runs a callback. The download thread writes
 * m_bytes, m_received and m_error before the volatile m_isDone write, so the main thread sees them
 * once IsDone is true. MD5 and SetSize are read on that thread, so set them first. After a full
 * read m_bytes is longer than the data, so getTotleSize gives its length.
 */
using System;
using System.IO;
using System.Net;

namespace Dylib.File
{
    /// <summary>
    /// An HTTP download run on DownLoadThreadPool into a buffer sized from SetSize. When MD5 is set, a
    /// download whose md5 differs fails.
    /// </summary>
    public class DownLoadFile : IFile
    {
        public string MD5;

        private string m_url;
        //expected size in KB
        private int m_size;
        private byte[] m_bytes;
        //bytes received; kept after Clear, the loader still reads it
        private volatile int m_received;
        private volatile bool m_isDone;
        private string m_error;

        public DownLoadFile(string url)
        {
            m_url = url;
        }

        public void SetSize(int kb)
        {
            m_size = kb;
        }

        public void GetContentWhenReady(FileCallback onComplete, FileCallback onFault = null, object param1 = null, object param2 = null, object param3 = null)
        {
            MyThread.DownLoadThreadPool.instance.AddTask(DownLoad);
            FileLoader.instance.Load(this, onComplete, onFault, param1, param2, param3);
        }

        //runs on a download thread
        private void DownLoad()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_url);
                using (WebResponse response = request.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        // Math.Max keeps the first buffer at 1 KB when SetSize was not called or
                        // got 0 or less, so there is always room to read and to double.
                        byte[] buffer = new byte[Math.Max(m_size, 1) * 1024];
                        int received = 0;
                        int read;
                        do
                        {
                            // A full buffer doubles before the next read, so Read never gets a
                            // zero count, which would end the loop early: a 5000-byte body with
                            // SetSize(2) grows 2048, 4096, 8192.
                            if (received == buffer.Length)
                            {
                                Array.Resize(ref buffer, buffer.Length * 2);
                            }
                            read = stream.Read(buffer, received, buffer.Length - received);
                            received += read;
                            m_received = received;
                        } while (read > 0);
                        m_bytes = buffer;
                    }
                }
                // A mismatch keeps m_bytes but sets m_error, so FileLoader calls onFault instead
                // of onComplete.
                if (!string.IsNullOrEmpty(MD5) && !MD5.Equals(GetMD5(), StringComparison.OrdinalIgnoreCase))
                {
                    m_error = "md5 mismatch: " + m_url;
                }
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
            // Set after success and failure alike, so a failed request also reaches FileLoader.
            m_isDone = true;
        }

        private string GetMD5()
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                // Hashes only the received bytes, not the spare end of the buffer; the upper-case
                // hex matches either case through the OrdinalIgnoreCase compare.
                return BitConverter.ToString(md5.ComputeHash(m_bytes, 0, m_received)).Replace("-", "");
            }
        }

        public byte[] getBytes()
        {
            return m_bytes;
        }

        public int getTotleSize()
        {
            return m_received;
        }

        public int GetKBDownloaded()
        {
            // Rounds up: 5000 bytes give 5, 1 byte gives 1, 0 gives 0.
            return (m_received + 1023) / 1024;
        }

        public string GetUrl()
        {
            return m_url;
        }

        public object GetContent()
        {
            return m_bytes;
        }

        public bool IsDone()
        {
            return m_isDone;
        }

        public string GetError()
        {
            return m_error;
        }

        //frees the buffer; the count stays
        public void Clear()
        {
            m_bytes = null;
        }
    }
}
