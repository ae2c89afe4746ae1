/*
 * Shared names for the platform layer: loading event strings, the in-game currencies and the
 * callback shapes for SDK start-up and game-download progress.
 */
namespace Game_Platform
{
    /// <summary>
    /// Loading events reported through PlatformMgr.GameEvent.
    /// </summary>
    public class PlatEventType
    {
        /// <summary>
        /// Each value equals its name, so the string sent to GameEvent names the event.
        /// </summary>
        public const string GAME_LOAD_START = "GAME_LOAD_START";
        public const string GAME_LOAD_END = "GAME_LOAD_END";
        public const string DECOMPRESS_START = "DECOMPRESS_START";
        public const string DECOMPRESS_END = "DECOMPRESS_END";
        public const string UPDATE_START = "UPDATE_START";
        public const string UPDATE_END = "UPDATE_END";
    }

    public enum PLAT_COIN_TYPE
    {
        MONEY,   //铜钱
        YUANBAO, //元宝
    }

    public delegate void PlatInitDelegate();

    public delegate void DownLoadGameProgressDelegate(int progress);
}
