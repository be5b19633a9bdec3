/*
 * Reads, writes, deletes and unzips files under a base folder and reports each result through its
 * events. Most events fire before the method returns, but the combined-bundle read-back finishes a
 * frame later in a coroutine on the scene's MonoBehaviour. _localPath defaults to
 * persistentDataPath, UsesAppFolder can switch it to streamingAssetsPath, and most paths are built
 * as base + "/" + relative name. CombineDownloadedFiles appends chunks into
 * BundleResource.unity3d, and the last chunk starts a coroutine that reads the whole file and
 * raises OnCombinedFileCompleted. Zip archives are extracted with SharpZipLib, and the cache
 * cleanup deletes files by age from persistentDataPath.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Velvetra.Device.Engine.IO;
using UnityEngine;

namespace Velvetra.Device.Engine.Unity.IO
{
    public class FileManager : IFileManager
    {
        private string _localBundlePath = string.Empty;
        private string _uniqueIdentifier;
        private string _localPath = Application.persistentDataPath;
        /// <summary>
        /// Used only to start the coroutine that reads the combined bundle back.
        /// </summary>
        private MonoBehaviour _scene;
        private WWW _file;
        /// <summary>
        /// Chunk buffers for ReadAllFile, indexed by _currentID - 1. _currentID counts up from its
        /// current value, and _totalFiles is inclusive.
        /// </summary>
        private byte[][] _bytes;
        private int _currentID;
        private int _totalFiles;
        private SaveFileCompleted _saveFileCompleted;
        private LoadFileCompleted _loadFileCompleted;
        private CheckFileExistsCompleted _checkFileCompleted;
        private DeleteFileCompleted _deleteFileCompleted;
        private DecompressFileCompleted _decompressFileCompleted;
        private CombinedFileCompleted _combinedFileCompleted;
        private bool _usesAppFolder;

        public FileManager(string uniqueIdentifier, MonoBehaviour scene, int deviceTypeID)
        {
            _localPath = Application.persistentDataPath;
            _uniqueIdentifier = uniqueIdentifier;
            this._scene = scene;
        }

        #region IFileManager

        public event SaveFileCompleted OnSaveFileCompleted
        {
            add { _saveFileCompleted += value; }
            remove { _saveFileCompleted -= value; }
        }

        public event LoadFileCompleted OnLoadFileCompleted
        {
            add { _loadFileCompleted += value; }
            remove { _loadFileCompleted -= value; }
        }

        public event CheckFileExistsCompleted OnCheckFileExistsCompleted
        {
            add { _checkFileCompleted += value; }
            remove { _checkFileCompleted -= value; }
        }

        public event DeleteFileCompleted OnDeleteFileCompleted
        {
            add { _deleteFileCompleted += value; }
            remove { _deleteFileCompleted -= value; }
        }

        public event DecompressFileCompleted OnDecompressFileCompleted
        {
            add { _decompressFileCompleted += value; }
            remove { _decompressFileCompleted -= value; }
        }

        public event CombinedFileCompleted OnCombinedFileCompleted
        {
            add { _combinedFileCompleted += value; }
            remove { _combinedFileCompleted -= value; }
        }

        public bool UsesAppFolder
        {
            get
            {
                return _usesAppFolder;
            }

            set
            {
                // streamingAssetsPath is Unity's read-only folder of bundled assets, and setting
                // the property to false restores the default persistentDataPath.
                if (value)
                {
                    _localPath = Application.streamingAssetsPath;
                }
                else
                {
                    _localPath = Application.persistentDataPath;
                }

                _usesAppFolder = value;
            }
        }

        public void LoadAsync(string name)
        {            
            // The name may include subfolders, and LoadFileLocal normalises any backslashes in it.
            string localPath = _localPath + "/" + name;

            LoadFileLocal(name, localPath);
        }

        private void LoadFileLocal(string name, string path)
        {
            // The separator is normalised so that "sub\\a.dat" and "sub/a.dat" point to the same
            // file.
            path = path.Replace('\\', '/');

            // A missing file is not an error: listeners receive FileStream = null and must check
            // for it. An existing file is read fully into memory.
            if (File.Exists(path))
            {
                byte[] localFile = File.ReadAllBytes(path);

                if (_loadFileCompleted != null)
                {
                    _loadFileCompleted(this, new LoadFileArgs() { FileName = name, FileStream = localFile });
                }
            }
            else
            {
                if (_loadFileCompleted != null)
                {
                    _loadFileCompleted(this, new LoadFileArgs() { FileName = name, FileStream = null});
                }
            }
        }

        public void ClearCacheByDate()
        {
            string[] arquivos = Directory.GetFiles(Application.persistentDataPath + "/");

            for(int i = 0; i < arquivos.Length; i++)
            {
                FileInfo arquivo = new FileInfo(arquivos[i]);

                // Deletes extensionless files in persistentDataPath, whatever UsesAppFolder says,
                // whose creation day-of-year is at least DaysToExpireCache behind today. With a
                // limit of 7, a file created on day 100 is deleted from day 107 on.
                if(DateTime.Now.DayOfYear - arquivo.CreationTime.DayOfYear >= EvritroConstants.DaysToExpireCache && string.IsNullOrEmpty(arquivo.Extension))
                {
                    Debug.Log("Apagar o cache antigo");
                    File.Delete(arquivo.FullName);
                }
            }
        }

        public void SaveAsync(string name, byte[] file)
        {
            string localPath = _localPath + "/" + name;
            localPath = localPath.Replace('\\', '/');

            // localPath always contains the "/" added above, so LastIndexOf never returns -1. For
            // example, name "bundles/a.dat" gives the folder base + "/bundles", which is created
            // with any missing parents.
            string foldersStr = localPath.Substring(0, localPath.LastIndexOf('/'));

            if (!(Directory.Exists(foldersStr)))
            {
                Directory.CreateDirectory(foldersStr);
            }
                
            // An existing file at this path is overwritten.
            File.WriteAllBytes(localPath, file);

            if (_saveFileCompleted != null)
            {
                _saveFileCompleted(this, new SaveFileArgs() { FileName = name });
            }

            GC.Collect();
        }

        public void DecompressFile(string file, string folderName)
        {
            // This overload extracts nothing and reports success immediately. It invokes the
            // delegate directly, so a listener must be subscribed first.
            _decompressFileCompleted(null, new DecompressFileArgs() { DecompressionOK = true });
        }



        public void CheckFileExistsAsync(string name)
        {
            // With no listener subscribed, the method only logs and checks nothing.
            if (_checkFileCompleted == null)
            {
                Debug.Log("OnCheckFile completed nao foi registrado");
            }
            else
            {
                FileInfo previousFile;

                string filenameToUse = name + ".unity3d";
                _localBundlePath = _localPath + "/" + filenameToUse;

                previousFile = new FileInfo(_localBundlePath);
                // The reported result checks the name exactly as passed, without the ".unity3d"
                // suffix, and is raised with a null sender.
                _checkFileCompleted(null, new FileExistsArgs() { Exists = File.Exists(_localPath + "/" + name) });
            }
        }

        #endregion

        public void DeleteFile(string file)
        {            
            string localPath = _localPath + "/" + file;
            localPath = localPath.Replace('\\', '/');

            if (File.Exists(localPath))
            {
                File.Delete(localPath);
            }

            if (_deleteFileCompleted != null)
            {
                // Raised whether or not the file existed, with a null sender and LoadFileArgs
                // carrying only the name.
                _deleteFileCompleted(null, new LoadFileArgs() { FileName = file });
            }
        }

        public void CombineDownloadedFiles(string name, byte[] file, bool lastFile)
        {
            string fileCombinedPath = _localPath + "/BundleResource.unity3d";
            // FileMode.Append creates the file if it is missing and otherwise writes at its end.
            // Chunks must therefore be passed in order, and bytes left from earlier calls stay in
            // front of them.
            FileStream cache = new FileStream(fileCombinedPath, FileMode.Append, FileAccess.Write, FileShare.None);
            cache.Write(file, 0, file.Length);
            cache.Close();

            if (_saveFileCompleted != null)
            {
                _saveFileCompleted(this, new SaveFileArgs() { FileName = name });
            }

            if (lastFile)
            {
                // StartCoroutine runs ReadFile up to its first yield immediately, so the combined
                // file is read before this method returns.
                _scene.StartCoroutine(ReadFile());
            }

            cache.Dispose();
            cache = null;

            GC.Collect();
        }

        private IEnumerator ReadFile()
        {
            byte[] final = File.ReadAllBytes(_localPath + "/BundleResource.unity3d");

            // Yielding a plain object makes Unity resume the coroutine on the next frame, so
            // OnCombinedFileCompleted fires one frame after the last chunk, with FileName left
            // unset.
            yield return final;

            if (_combinedFileCompleted != null)
            {
                _combinedFileCompleted(this, new LoadFileArgs() { FileStream = final });
            }

            final = null;

            GC.Collect();    
        }

        private IEnumerator ReadAllFile()
        {
            // With _currentID 1 and _totalFiles 3, the loop reads 001.pkg, 002.pkg and 003.pkg in
            // that order, using a backslash separator. Each file is deleted once its bytes are
            // kept.
            while (_currentID <= _totalFiles)
            {
                byte[] file = File.ReadAllBytes(_localPath + "\\" + _currentID.ToString().PadLeft(3, '0') + ".pkg");
                
                yield return file;
                _bytes[_currentID - 1] = new byte[1];
                _bytes[_currentID - 1] = file;
                
                File.Delete(_localPath + "\\" + _currentID.ToString().PadLeft(3, '0') + ".pkg");

                _currentID++;
            }

            // Waits frame by frame until Unity's Caching system reports ready before writing the
            // bundle.
            while (!UnityEngine.Caching.ready)
                yield return null;

            Directory.CreateDirectory(Path.GetDirectoryName(_localPath + "/BundleResource.unity3d"));
            // FileMode.Create truncates any existing bundle, unlike the append used by
            // CombineDownloadedFiles.
            FileStream cache = new FileStream(_localPath + "/BundleResource.unity3d", FileMode.Create, FileAccess.Write);

            byte[] final = Combine(_bytes);

            cache.Write(final, 0, final.Length);
            
            cache.Flush();
            cache.Close();
            cache = null;
            
            _bytes = null;
            GC.Collect();

            if (_combinedFileCompleted != null)
            {
                _combinedFileCompleted(this, new LoadFileArgs() { FileStream = final, FileName =  "BundleResource.unity3d"});
            }
        }

        public byte[] Combine(params byte[][] arrays)
        {
            // The arrays are concatenated in order: arrays of 3 and 5 bytes give an 8-byte result
            // in which the second array starts at offset 3. No arrays give an empty result.
            int totalLength = arrays.Sum(array => array.Length);
            byte[] rv = new byte[totalLength];
            int offset = 0;
            foreach (byte[] array in arrays)
            {
                System.Buffer.BlockCopy(array, 0, rv, offset, array.Length);
                offset += array.Length;
            }
            return rv;
        }

        public void DecompressFile(string file, string localFolder, string destinationFolder)
        {
            string filePath = _localPath + "/" + localFolder + "/" + file;
            // Keeps only the segment after the first backslash, so "assets\\levels" becomes
            // "levels". A value without a backslash throws IndexOutOfRangeException here, before
            // the try, and no completion event is raised.
            destinationFolder = destinationFolder.Split('\\')[1];
            string destinationPath = _localPath + "/" + destinationFolder;
            bool decompressionOK = true;
            ZipInputStream zipStream = null;

            try
            {
                // A missing archive or a corrupt entry throws here or while reading. Extraction
                // stops at that point, and files already written stay on disk.
                zipStream = new ZipInputStream(File.OpenRead(filePath));
                ZipEntry zipEntry;

                while ((zipEntry = zipStream.GetNextEntry()) != null)
                {
                    string fileName = zipEntry.Name;
                    string outputPath = destinationPath + "/" + fileName;

                    // Folder entries, entries with empty names, or names that resolve outside the
                    // destination folder, are skipped; an entry's own folders are created.
                    if (fileName != string.Empty && zipEntry.IsFile && IsInsideFolder(destinationPath, outputPath))
                    {
                        long size = zipEntry.Size;
                        // A fixed buffer: the declared size is -1 for an entry written as a stream.
                        byte[] data = new byte[4096];
                        Directory.CreateDirectory(Path.GetDirectoryName(outputPath));
                        FileStream output = new FileStream(outputPath, FileMode.Create, FileAccess.Write);

                        while (true)
                        {
                            // Read returns up to 4096 decompressed bytes of the current entry and
                            // returns 0 at the entry's end, which ends the copy loop.
                            size = zipStream.Read(data, 0, data.Length);

                            if (size > 0)
                            {
                                output.Write(data, 0, (int)size);
                            }
                            else
                            {
                                break;
                            }
                        }

                        output.Close();
                    }
                }
            }
            catch(Exception ex)
            {
                Debug.Log(ex.Message);
                decompressionOK = false;
            }
            finally
            {
                if (zipStream != null)
                {
                    zipStream.Close();
                }
            }

            // Completion reports failure after an exception was logged.
            _decompressFileCompleted(null, new DecompressFileArgs() { DecompressionOK = decompressionOK });
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // Both paths are made absolute, and the root gets a trailing separator so that a
            // sibling like ".../out2/x" does not match the folder ".../out". An entry named
            // "../x.txt" resolves above the root and is rejected. The comparison is
            // case-sensitive.
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
        }

        public void AppendAsync(string name, string text)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// An empty extension behaves like ClearCacheByDate. Otherwise the value is a GetFiles
        /// search pattern such as "*.pkg", and matching files are deleted by age alone, without the
        /// extension test.
        /// </summary>
        public void EraseFilesInPath(string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                string[] arquivos = Directory.GetFiles(Application.persistentDataPath + "/");

                for (int i = 0; i < arquivos.Length; i++)
                {
                    FileInfo arquivo = new FileInfo(arquivos[i]);
                    if (DateTime.Now.DayOfYear - arquivo.CreationTime.DayOfYear >= EvritroConstants.DaysToExpireCache && string.IsNullOrEmpty(arquivo.Extension))
                    {
                        Debug.Log("Apagar o cache antigo");
                        File.Delete(arquivo.FullName);
                    }
                }
            }
            else
            {
                string[] arquivos = Directory.GetFiles(Application.persistentDataPath + "/", extension);
                for (int i = 0; i < arquivos.Length; i++)
                {
                    FileInfo arquivo = new FileInfo(arquivos[i]);
                    if (DateTime.Now.DayOfYear - arquivo.CreationTime.DayOfYear >= EvritroConstants.DaysToExpireCache)
                    {
                        Debug.Log("Apagar o cache antigo");
                        File.Delete(arquivo.FullName);
                    }
                }
            }
        }
    }
}
