/*
 * A lazily created singleton over System.IO file calls; it holds no state of its own.
 */
using System.IO;

public class FileUtils
{
    private static FileUtils m_instance;

    public static FileUtils Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new FileUtils();
            }
            return m_instance;
        }
    }

    public bool isExisitFile(string path)
    {
        return File.Exists(path);
    }

    public string readFile(string path)
    {
        return File.ReadAllText(path);
    }

    /// <summary>
    /// Opens the file for writing, creating missing folders first.
    /// </summary>
    public FileStream CreateFile(string path, FileMode mode)
    {
        string folder = Path.GetDirectoryName(path);
        // GetDirectoryName gives an empty string for a bare file name, meaning the current folder,
        // which needs no creating.
        if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
        return new FileStream(path, mode, FileAccess.Write);
    }

    public void deleteFile(string path)
    {
        // A missing file is skipped rather than raising an error.
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
}
