/*
 * Answers text requests from a file in ManagerHelper.File named after the last URL segment,
 * without contacting a server. Downloads are written into that same file manager. Subscribing to
 * any event throws NotSupportedException, so results of GetStringAsync and GetCachedStringAsync
 * are only logged. Most other members either do nothing or throw. The scene is kept only to run
 * the download coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Velvetra.Device.Engine.IO;
using Velvetra.Device.Engine.Network;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Velvetra.Device.Engine.Unity.Network
{
    public class FakeNetworkManager : INetworkManager
    {
        private const string PATH = "fakeJSON.txt";

		private MonoBehaviour _scene;

        private string _fileName;

        
        public FakeNetworkManager(MonoBehaviour scene)
        {
            Debug.Log("Instancia da fakeNetwork");
            _scene = scene;
         }

        /// <summary>
        /// These explicit implementations reject every subscription, so callers cannot attach
        /// handlers through INetworkManager.
        /// </summary>
        event GetStringCompleted INetworkManager.OnGetStringCompleted
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        event GetStringError INetworkManager.OnGetStringError
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        event OnDownloadProgress INetworkManager.OnDownloadProgress
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        event DownloadCompleted INetworkManager.OnDownloadCompleted
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        event DownloadError INetworkManager.OnDownloadError
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        public int TotalFilesForDownload { get; set; }

        private WWW _downloader;

        #region Properties

        /// <summary>
        /// Reports a connection unconditionally.
        /// </summary>
        public bool HasConnection { get { return true; } }

		#endregion 

		#region Methods

        /// <summary>
        /// Carrega a resposta da requisição de um arquivo local
        /// </summary>
        public void GetStringAsync(string url, string method, Dictionary<string, string> parameters)
        {
            Debug.Log("Get String do Fake");
            // The handler is attached before LoadAsync, so a file manager that raises its
            // completion during the call still reaches it.
            ManagerHelper.File.OnLoadFileCompleted += new LoadFileCompleted(_fileManager_OnLoadFileCompleted);
            Debug.Log("URL: " + url + ":" + url.Substring(url.LastIndexOf("/") + 1) + ".txt");
            string fileName = url.Substring(url.LastIndexOf("/") + 1) + ".txt";
            ManagerHelper.File.LoadAsync(fileName);
		}

        /// <summary>
        /// Detaches itself first, so each request handles one completion. Any load completion
        /// raised while it is attached lands here, even one for another file. The text is only
        /// logged.
        /// </summary>
        private void _fileManager_OnLoadFileCompleted(object sender, LoadFileArgs e)
        {
            Debug.Log("File: " + e.FileName + ":" + (e.FileStream == null));

            ManagerHelper.File.OnLoadFileCompleted -= _fileManager_OnLoadFileCompleted;

            // A null FileStream (key absent) reads as empty text.
            MemoryStream stream = new MemoryStream(e.FileStream ?? new byte[0]);
            StreamReader reader = new StreamReader(stream);
            string txt = reader.ReadToEnd();
            Debug.Log(txt);
            reader.Close();
        }


        /// <summary>
        /// Download á File in an available URL
        /// </summary>
        public void DownloadFileAsync(string url, string file)
		{
            _fileName = file;
            Debug.Log("Download File: " + url);
            _downloader = new WWW(url);
            // Starts the wait on the scene's coroutine runner, so the call returns before anything
            // is downloaded.
            _scene.StartCoroutine(DownloadFile(_downloader, _fileName));

        }

		private IEnumerator DownloadFile(WWW downloader, string fileName)
		{
			yield return downloader;
			if (downloader.error != null)
			{
				// The exception ends the coroutine inside Unity's scheduler instead of reaching
				// the caller of DownloadFileAsync, and nothing is saved.
				throw new Exception("WWW download had an error:" + downloader.error);
			}
			// Saves under the name passed to its own DownloadFileAsync call, even when a second
			// call starts before completion.
			ManagerHelper.File.SaveAsync(fileName, downloader.bytes);
		}

        /// <summary>
        /// Pause, resume and handler removal do nothing here.
        /// </summary>
        public void PauseDownload()
	    {
	       
	    }

        public void ResumeDownload()
	    {
	       
	    }

        public void RemoveEventsHandlers()
        {
            
        }

        /// <summary>
        /// Same lookup as GetStringAsync; nothing here reads or writes a cache.
        /// </summary>
        public void GetCachedStringAsync(string url, string method, Dictionary<string, string> parameters)
        {
            Debug.Log("Get cached string");
            ManagerHelper.File.OnLoadFileCompleted += new LoadFileCompleted(_fileManager_OnLoadFileCompleted);
            string fileName = url.Substring(url.LastIndexOf("/") + 1) + ".txt";
            ManagerHelper.File.LoadAsync(fileName);
        }

	    public void SendStringWithBuffer(string url, string method, Dictionary<string, string> parameters, long milliseconds)
	    {
            throw new NotSupportedException();
	    }

	    public int TimerPeriod
	    {
	        set { throw new NotSupportedException(); }
	    }

	    public void SendStringWithBuffer(string url, string method, Dictionary<string, string> parameters, string identifiers)
	    {
            throw new NotSupportedException();
	    }

        public void DonwloadGameBundle(string url)
	    {
            throw new NotSupportedException();
	    }

        public double CurrentDownloadProgress { get { throw new NotSupportedException(); } }
        
        public object TypedDownloadedResource { get { throw new NotSupportedException(); } }

        public void Update(double elapsedtime)
	    {
            throw new NotSupportedException();
	    }

        public INetworkManager Clone()
	    {
            throw new NotSupportedException();
	    }

        public void GetStringAsync(string url, string method, bool useGZipPack, Dictionary<string, string> parameters)
	    {
            throw new NotSupportedException();
	    }

        public int Ping(string host)
	    {
            throw new NotSupportedException();
	    }

        public int Ping()
	    {
            throw new NotSupportedException();
	    }

        public DateTime LastActivityDate { get { throw new NotSupportedException(); } }

        public int LastActivityResponseTime { get { throw new NotSupportedException(); } }
	    #endregion
	}
}
