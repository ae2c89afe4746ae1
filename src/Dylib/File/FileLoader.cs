using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Dylib.File
{
    /// <summary>
    /// Polls the files being loaded and runs their callbacks on the main thread. Also holds what the
    /// loader hands on to the game: the paths of decompressed bundles and the game's code.
    /// </summary>
    public class FileLoader : MonoBehaviour
    {
        private class LoadingFile
        {
            public IFile file;
            public FileCallback onComplete;
            public FileCallback onFault;
            public object param1;
            public object param2;
            public object param3;
        }

        public static FileLoader instance;

        //the game's code, loaded from the code bundle
        public Assembly assembly;
        //bundles listed in decompress.txt (paths under res/, without extension)
        public readonly List<string> decompressPathList = new List<string>();

        private List<LoadingFile> m_loadingList = new List<LoadingFile>();

        void Awake()
        {
            instance = this;
        }

        public void Load(IFile file, FileCallback onComplete, FileCallback onFault, object param1, object param2, object param3)
        {
            LoadingFile loading = new LoadingFile();
            loading.file = file;
            loading.onComplete = onComplete;
            loading.onFault = onFault;
            loading.param1 = param1;
            loading.param2 = param2;
            loading.param3 = param3;
            m_loadingList.Add(loading);
        }

        public void AddDecompressPath(string path)
        {
            decompressPathList.Add(path);
        }

        public void ClearDecompressList()
        {
            decompressPathList.Clear();
        }

        void Update()
        {
            // A callback may start new loads; each file is taken off the list before its callback runs.
            for (int i = 0; i < m_loadingList.Count; )
            {
                LoadingFile loading = m_loadingList[i];
                if (!loading.file.IsDone())
                {
                    i++;
                    continue;
                }
                m_loadingList.RemoveAt(i);
                if (string.IsNullOrEmpty(loading.file.GetError()))
                {
                    loading.onComplete(loading.file, loading.param1, loading.param2, loading.param3);
                }
                else if (loading.onFault != null)
                {
                    loading.onFault(loading.file, loading.param1, loading.param2, loading.param3);
                }
                else
                {
                    Logger.LogError("load file fail: " + loading.file.GetUrl() + " " + loading.file.GetError());
                }
            }
        }
    }
}
