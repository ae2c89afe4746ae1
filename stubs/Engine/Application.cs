// Stand-in for the Unity engine (4.x API): Application, Debug, Time, Screen and the small value types
// that the loader uses. The host program sets the paths, platform, editor flag and network state that
// a real player would report; there is no renderer, so a screen capture is blank.
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer,
        Android,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static string persistentDataPath = string.Empty;
        public static string streamingAssetsPath = string.Empty;
        public static string dataPath = string.Empty;
        public static bool isEditor;
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        internal static LogCallback s_logCallback;

        // As in Unity 4, there is one handler: a new one replaces the old.
        public static void RegisterLogCallback(LogCallback handler)
        {
            s_logCallback = handler;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(message, string.Empty, LogType.Log);
        }

        public static void LogError(object message)
        {
            Write(message, string.Empty, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty, LogType.Exception);
        }

        private static void Write(object message, string stackTrace, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.LogCallback callback = Application.s_logCallback;
            if (callback != null)
            {
                callback(text, stackTrace, type);
            }
        }
    }

    /// <summary>Scaled game time; EngineLoop.Frame advances it by the real time since the last frame.</summary>
    public static class Time
    {
        public static float time;
        public static float timeScale = 1f;
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static Resolution currentResolution = new Resolution { width = 1280, height = 720 };
        public static int sleepTimeout;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The size changes at once and fullscreen is ignored in this stub; Unity applies a new
            // resolution at the end of the frame.
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Mathf
    {
        public static int Min(int a, int b)
        {
            return Math.Min(a, b);
        }

        public static int CeilToInt(float f)
        {
            return (int)Math.Ceiling(f);
        }
    }

    public static class SystemInfo
    {
        // A device id that stays the same on this machine.
        public static string deviceUniqueIdentifier
        {
            // Unity takes this id from the device; this stub hashes the machine name, so two
            // machines with the same name share it.
            get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class Camera : Behaviour
    {
    }

    /// <summary>RGBA pixels; ReadPixels copies the screen, which is blank here (no renderer).</summary>
    public class Texture2D : Object
    {
        private readonly int m_width;
        private readonly int m_height;
        private readonly byte[] m_pixels;

        public Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
            m_pixels = new byte[width * height * 4];
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            // This stub ignores the rect and destination and leaves every pixel zero, so the PNG
            // is transparent black; Unity copies pixels from the active render target.
            Array.Clear(m_pixels, 0, m_pixels.Length);
        }

        /// <summary>
        /// Does nothing in this stub; in Unity Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            MemoryStream header = new MemoryStream();
            WriteInt(header, m_width);
            WriteInt(header, m_height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            WriteChunk(png, "IHDR", header.ToArray());
            MemoryStream data = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(data, CompressionLevel.Optimal, true))
            {
                for (int row = 0; row < m_height; row++)
                {
                    zlib.WriteByte(0);
                    zlib.Write(m_pixels, row * m_width * 4, m_width * 4);
                }
            }
            WriteChunk(png, "IDAT", data.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteInt(Stream stream, uint value)
        {
            stream.Write(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
        }

        private static void WriteInt(Stream stream, int value)
        {
            WriteInt(stream, (uint)value);
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
            Array.Copy(data, 0, typeAndData, 4, data.Length);
            WriteInt(stream, data.Length);
            stream.Write(typeAndData, 0, typeAndData.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typeAndData)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteInt(stream, crc ^ 0xFFFFFFFF);
        }
    }
}
