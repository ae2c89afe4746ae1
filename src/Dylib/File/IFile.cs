namespace Dylib.File
{
    /// <summary>
    /// Called on the main thread, from FileLoader's Update, when a file has loaded or failed.
    /// </summary>
    public delegate void FileCallback(IFile file, object param1, object param2, object param3);

    /// <summary>
    /// A file being loaded; FileLoader polls IsDone and hands it to its callbacks.
    /// </summary>
    public interface IFile
    {
        object GetContent();
        string GetUrl();
        bool IsDone();
        //null or empty when the load succeeded
        string GetError();
    }
}
