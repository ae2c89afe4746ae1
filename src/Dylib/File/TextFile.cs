namespace Dylib.File
{
    /// <summary>
    /// A WWWFile whose content is its text.
    /// </summary>
    public class TextFile : WWWFile
    {
        public TextFile(string url) : base(url)
        {
        }

        public override object GetContent()
        {
            return m_www.text;
        }
    }
}
