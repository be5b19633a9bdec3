/*
 * Implements the file manager for browser builds by keeping each file as a UTF-8 string in
 * PlayerPrefs under its name, not on disk. SaveAsync decodes the bytes to text and saves them,
 * LoadAsync reads the string back and re-encodes it, and DeleteFile removes the key. Each of these
 * raises its completion delegate before returning, so handlers must be attached before the call.
 * Decompressing and combining report success without touching any data, while append and folder
 * listing throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Velvetra.Device.Engine.IO;
using UnityEngine;

namespace Velvetra.Device.Engine.Unity.IO
{
    public class FileManagerWeb : IFileManager
	{
        #region Fields

        private MonoBehaviour _scene;

		/// <summary>
		/// Starts at the persistent data folder, which matches the false default of UsesAppFolder.
		/// </summary>
		private string _localPath = Application.persistentDataPath;

		private WWW _file;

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

        private int DeviceTypeCode = (int)DeviceType.UnityWeb; 
        #endregion

        /// <summary>
        /// Only scene and deviceTypeID are kept; uniqueIdentifier is not stored.
        /// </summary>
        public FileManagerWeb(string uniqueIdentifier, MonoBehaviour scene, int deviceTypeID)
        {
            _scene = scene;
            this.DeviceTypeCode = deviceTypeID;
        }

	    #region Events

		/// <summary>
		/// Each event wraps a private delegate field that the methods below invoke directly,
		/// usually after testing it for null.
		/// </summary>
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

		#endregion

		#region Properties

		/// <summary>
		/// Switches _localPath to the streaming assets folder when true and to the persistent data
		/// folder when false.
		/// </summary>
		public bool UsesAppFolder
		{
			get { return _usesAppFolder; }
			set
			{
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

		#endregion

		#region Public Methods

		/// <summary>
		/// Load a file stored in the player preferences.
		/// </summary>
		/// <param name="name">Key of the stored file.</param>
		public void LoadAsync(string name)
		{
			string filePath = _localPath + "/" + name;
		    LoadFileFromPlayerPrefs(name);
		}

		private void LoadFileFromPlayerPrefs(string name)
		{
			// A missing key still raises the completion, with FileStream null rather than an empty
			// array.
			if (PlayerPrefs.HasKey(name))
			{
                string fileString = PlayerPrefs.GetString(name);
                byte[] fileStream = Encoding.UTF8.GetBytes(fileString); 
				if (_loadFileCompleted != null)
					_loadFileCompleted(this, new LoadFileArgs { FileName = name, FileStream = fileStream });
			}
			else
			{
				if (_loadFileCompleted != null)
					_loadFileCompleted(this, new LoadFileArgs { FileName = name, FileStream = null });
			}
		}

		public void SaveAsync(string name, byte[] file)
		{
			string filePath = _localPath + "/" + name;
            // Only bytes that form valid UTF-8 come back unchanged from LoadAsync, because invalid
            // sequences are replaced during this decoding.
            string fileString = Encoding.UTF8.GetString(file);
            Debug.Log("Gravando string " + fileString + ": no arquivo: " + name);
            PlayerPrefs.SetString(name, fileString);
            // Writes the change out now instead of leaving it pending in memory.
            PlayerPrefs.Save();
			
		    if (_saveFileCompleted != null)
		    {
		        _saveFileCompleted(this, new SaveFileArgs {FileName = name});
            }
		}

        /// <summary>
        /// Sinaliza a descompactação do arquivo como concluída
        /// </summary>
        public void DecompressFile(string file, string folderName)
        {
            // Reports success at once with a null sender; nothing is extracted and neither
            // argument is read.
            _decompressFileCompleted(null, new DecompressFileArgs{DecompressionOK = true});
        }
        
        public void CheckFileExistsAsync(string name)
		{
            // The key gets a .unity3d suffix, so the name "Bundles3" tests "Bundles3.unity3d". A
            // file saved with SaveAsync is found only if it was saved under that suffixed name.
            string key = name + ".unity3d";
		    _checkFileCompleted(null, new FileExistsArgs { Exists = PlayerPrefs.HasKey(key) });
        }

#region privateMethods

		public void DeleteFile(string file)
		{
		    // A missing key is skipped, yet the completion below is still raised with the file
		    // name.
		    if (PlayerPrefs.HasKey(file))
		    {
		        PlayerPrefs.DeleteKey(file);
		    }

		    if (_deleteFileCompleted != null)
		        _deleteFileCompleted(null, new LoadFileArgs { FileName = file });
        }

#endregion

        #region unimplementedMethods

	    public void CombineDownloadedFiles(string name, byte[] file, bool lastFile)
	    {
             // Reports the save of name as done without storing the bytes; lastFile is not read.
             if (_saveFileCompleted != null)
             {
                 _saveFileCompleted(this, new SaveFileArgs { FileName = name });
             }

            
        }

	    /// <summary>
	    /// Does nothing and raises no event.
	    /// </summary>
	    public void DecompressFile(string file, string localFolder, string destinationFolder)
	    {

	    }

	    public void AppendAsync(string name, string text)
	    {
            throw new NotSupportedException();
	    }

	    public System.Collections.Generic.List<System.IO.FileInfo> FilesInPath(string extension)
	    {
            throw new NotSupportedException();
	    }

	    public void EraseFilesInPath(string extension)
	    {
            throw new NotSupportedException();
	    }

	    #endregion

		#endregion
	}
}
