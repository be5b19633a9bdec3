namespace Velvetra.Device.Engine.IO
{
	/// <summary>The save file completed.</summary>
	/// <param name="sender">The object which raise the event.</param>
	/// <param name="e">The event data for the method.</param>
	public delegate void SaveFileCompleted (object sender, SaveFileArgs e);

	/// <summary>The load file completed.</summary>
	/// <param name="sender">The object which raise the event.</param>
	/// <param name="e">The event data for the method.</param>
	public delegate void LoadFileCompleted (object sender, LoadFileArgs e);

	/// <summary>The check file exists completed.</summary>
	/// <param name="sender">The object which raise the event.</param>
	/// <param name="e">The event data for the method.</param>
	public delegate void CheckFileExistsCompleted (object sender, FileExistsArgs e);

	/// <summary>The delete file completed.</summary>
	/// <param name="sender">The object which raise the event.</param>
	/// <param name="e">The event data for the method.</param>
	public delegate void DeleteFileCompleted (object sender, LoadFileArgs e);

	/// <summary>The decompress file completed.</summary>
	/// <param name="sender">The object which raise the event.</param>
	/// <param name="e">The event data for the method.</param>
	public delegate void DecompressFileCompleted (object sender, DecompressFileArgs e);

	/// <summary>The combined file completed.</summary>
	/// <param name="sender">The object which raise the event.</param>
	/// <param name="e">The event data for the method.</param>
	public delegate void CombinedFileCompleted (object sender, LoadFileArgs e);

	/// <summary>
	/// Implement a file manager, this interface defines the operations to be used for interaction with the device file system.
	/// </summary>
	public interface IFileManager
	{
		/// <summary>
		/// Occurs when the save file method completes.
		/// </summary>
		event SaveFileCompleted OnSaveFileCompleted;
		/// <summary>
		/// Occurs when the load file method completes.
		/// </summary>
		event LoadFileCompleted OnLoadFileCompleted;
		/// <summary>
		/// Occurs when a check file exist search is completed.
		/// </summary>
		event CheckFileExistsCompleted OnCheckFileExistsCompleted;
		/// <summary>
		/// Occurs when a delete file execution is completed.
		/// </summary>
		event DeleteFileCompleted OnDeleteFileCompleted;
		/// <summary>
		/// Occurs when a decompress file execution is completed.
		/// </summary>
		event DecompressFileCompleted OnDecompressFileCompleted;
		/// <summary>
		/// Occurs when the combined file is completed.
		/// </summary>
		event CombinedFileCompleted OnCombinedFileCompleted;

		/// <summary>Gets or sets a value indicating whether the application folder is used.</summary>
		/// <value>True if the app folder is used.</value>
		bool UsesAppFolder { get; set; }

		/// <summary>
		/// Save a file with the params passed in.
		/// </summary>
		/// <param name='name'>The name of the file that will be saved.</param>
		/// <param name='file'>The bytes of the file that will be saved.</param>
		void SaveAsync (string name, byte [] file);
		/// <summary>
		/// Checks if the file exists in.
		/// </summary>
		/// <param name='name'>The name of the file to search.</param>
		void CheckFileExistsAsync (string name);
		/// <summary>
		/// Loads the file by the name passed in.
		/// </summary>
		/// <param name='name'>The name of the file to load</param>
		void LoadAsync (string name);
		/// <summary>
		/// Append text to a file, if the file does not exists the file will be created.
		/// </summary>
		/// <param name="name">The name of the file where the text will be appended.</param>
		/// <param name="text">The text that will be added to the file.</param>
		void AppendAsync(string name, string text);
		/// <summary>
		/// Erases the files in specified path with specified extension.
		/// </summary>
		/// <param name="extension">The extension that should be erased. If is null all files will be erased.</param>
		void EraseFilesInPath (string extension);
		/// <summary>
		/// Decompresses the file.
		/// </summary>
		/// <param name="file">File full path with name.</param>
		/// <param name="folderName">Folder name.</param>
		void DecompressFile(string file, string folderName);
		/// <summary>
		/// Decompresses the file.
		/// </summary>
		/// <param name="file">File full path with name.</param>
		void DecompressFile(string file, string localFolder, string destinationFolder);
		/// <summary>
		/// Deletes the file were the path is the path to the file and the fille include the exstension of the file.
		/// </summary>
		/// <param name="file">File path to be deleted.</param>
		void DeleteFile (string file);
		/// <summary>
		/// Combines the downloaded files into a single file.
		/// </summary>
		/// <param name="name">Desired name for the file.</param>
		/// <param name="file">File bytes.</param>
		void CombineDownloadedFiles(string name, byte[] file, bool lastFile);
	}
}
