/*
 * Sends form POST requests and downloads through Unity's WWW, each running as a coroutine on the
 * scene passed to the constructor, and reports results through five delegates exposed as events.
 * Text requests flow from GetStringAsync or a GetCachedStringAsync overload into SubmitRequest,
 * which waits for the response and raises either completion or error; the gzip variant also passes
 * the body through ExtractGZip. DownloadFileAsync saves the bytes through a file manager chosen by
 * device type. DonwloadGameBundle loads an asset bundle from a versioned local copy, or downloads
 * and caches it, and exposes it through TypedDownloadedResource and CurrentDownloadProgress
 * instead of an event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.GZip;
using Velvetra.Device.Engine.IO;
using Velvetra.Device.Engine.Network;
using Velvetra.Device.Engine.Unity.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Uri = System.Uri;
using WebClient = System.Net.WebClient;
using WebRequest = System.Net.WebRequest;
using WebResponse = System.Net.WebResponse;

namespace Velvetra.Device.Engine.Unity.Network
{
    public class NetworkManager : INetworkManager
    {

        #region Fields

        /// <summary>
        /// Avisa quando a string de requisição estiver pronta para uso
        /// </summary>
        private GetStringCompleted _getStringCompleted;
        /// <summary>
        /// Avisa quando houver um erro ao obter string de requisição
        /// </summary>
        private GetStringError _getStringError;
        /// <summary>
        /// Avisa que o download está em progresso
        /// </summary>
        private OnDownloadProgress _downloadProgress;
        /// <summary>
        /// Avisa que ocorreu um erro no download
        /// </summary>
        private DownloadError _downloadError;
        /// <summary>
        /// Avisa que o download foi finalizado com sucesso
        /// </summary>
        private DownloadCompleted _downloadCompleted;



        /// <summary>
        /// Holds bundle progress on two scales: 0 to 1 while loading the cached copy, and 0 to 100
        /// while downloading.
        /// </summary>
        private double m_CurrentValue;

        private IFileManager _fileManager;

        private MonoBehaviour _scene;

        private WWW _downloader;

        private bool _connection;

        private string _fileName;

        private bool _cache;
        
        #endregion
#region Constructors

		/// <summary>
		/// Browser builds get FileManagerWeb and all other builds get FileManager; both receive an
		/// empty identifier and the argument 1.
		/// </summary>
		public NetworkManager(MonoBehaviour scene)
		{
		    _scene = scene;
            switch (EvritroConstants.DeviceTypeCode)
            {
                case (int) DeviceType.UnityWeb:
                    _fileManager = new FileManagerWeb(string.Empty, scene, 1);
                    break;
                default:
                    _fileManager = new FileManager(string.Empty, scene, 1);
                    break;
            }
		}

        #endregion
		#region Events

		public event GetStringCompleted OnGetStringCompleted
		{
			add { _getStringCompleted += value; }
			remove { _getStringCompleted -= value; }
		}

		public event GetStringError OnGetStringError
		{
			add { _getStringError += value; }
			remove { _getStringError -= value; }
		}

		public event OnDownloadProgress OnDownloadProgress
		{
			add { _downloadProgress += value; }
			remove { _downloadProgress -= value; }
		}

		public event DownloadCompleted OnDownloadCompleted
		{
			add { _downloadCompleted += value; }
			remove { _downloadCompleted -= value; }
		}

		public event DownloadError OnDownloadError
		{
			add { _downloadError += value; }
			remove { _downloadError -= value; }
		}

		#endregion
        #region Properties

        public int TotalFilesForDownload { get; set; }

		public double CurrentDownloadProgress
		{
            get { return m_CurrentValue; }
		}

		public object TypedDownloadedResource
		{
			get;
			set;
		}

		/// <summary>
		/// True whenever Unity reports any carrier or local network route; no server is contacted.
		/// </summary>
		public bool HasConnection
		{
			get
			{
                return Application.internetReachability != NetworkReachability.NotReachable;
			}
		}

#endregion

		#region Methods

        /// <summary>
        /// Requisição via POST utilizando Corotina
        /// </summary>
        public void GetStringAsync(string url, string method, Dictionary<string, string> parameters)
		{
			WWWForm form = new WWWForm();

            // The query-style uri is built only for the log line; the request itself goes to url
            // with the form as body.
            string uri = url + "?";

            // Keys with null or empty values appear in the logged uri but are left out of the
            // form. For example, {a:"1", b:""} logs "url?&a=1&b=" and posts only a=1. A null
            // dictionary throws here.
            for (int i = 0; i < parameters.Keys.Count; i++)
            {
                string key = parameters.Keys.ElementAt(i);
                uri += "&" + key + "=" + parameters[key];
                if (!string.IsNullOrEmpty(parameters[key]))
                    form.AddField(key, parameters[key]);
            }

             Debug.Log(uri + " --- " + form.data.Length);

            Hashtable headers = new Hashtable();

            // Every request built here sends DeviceLanguage as Accept-Language and declares a
            // form-urlencoded body.
            headers.Add("Accept-Language", ManagerHelper.Hardware.DeviceLanguage);
            headers.Add("Content-type", "application/x-www-form-urlencoded");


            WWW www = new WWW(url,form.data,headers);
            _scene.StartCoroutine(SubmitRequest(www));
		}

		/// <summary>
		/// returnCacheASAP is not read; this behaves like GetStringAsync without the log line.
		/// </summary>
		public void GetCachedStringAsync(string url, string method, Dictionary<string, string> parameters, bool returnCacheASAP)
		{
            WWWForm form = new WWWForm();

            string uri = url + "?";

            for (int i = 0; i < parameters.Keys.Count; i++)
            {
                string key = parameters.Keys.ElementAt(i);
                uri += "&" + key + "=" + parameters[key];
                if (!string.IsNullOrEmpty(parameters[key]))
                    form.AddField(key, parameters[key]);
            }

            Hashtable headers = new Hashtable();
            headers.Add("Accept-Language", ManagerHelper.Hardware.DeviceLanguage);
            headers.Add("Content-type", "application/x-www-form-urlencoded");

            WWW www = new WWW(url, form.data, headers);
            _scene.StartCoroutine(SubmitRequest(www));
		}


      

        private IEnumerator SubmitRequest(WWW www, bool useGZipPack)
		{
            yield return www;

            try
            {
                Debug.Log("Retorno: " + www.text);

                // Same routing to completion or error as the overload without the flag below.
                if (string.IsNullOrEmpty(www.error) && _getStringCompleted != null && !string.IsNullOrEmpty(www.text))
                {
                    string value = www.text ?? string.Empty;
                    // With useGZipPack the response is gunzipped; on failure ExtractGZip returns ""
                    // and raises the error event, and completion is still raised with "".
                    if (useGZipPack)
                        value = ExtractGZip(www.bytes);
                    Debug.Log("Depois do parse" + value);


                    _getStringCompleted(this, new GetStringArgs { Value = value, Url = www.url });
                }
                else
                {
                    if (_getStringError != null)
                    {
                        Debug.Log("Erro dentro da SubmitRequest: " + www.url);
                        _getStringError(this, new GetStringArgs { Value = www.error, Url = www.url });
                    }
                }
            }
		    catch (Exception ex)
		    {
                if (_getStringError != null)
                {
                    Debug.Log("Exception dentro da SubmitRequest " + ex.Message + ":" + ex.Source);
                    _getStringError(this, new GetStringArgs { Value = www.error, Url = www.url });
                }
            }
            
            
	    }

        /// <summary>
        /// Inflates gzip data in memory with a 4096-byte copy buffer and decodes the result as
        /// UTF-8. Corrupt or non-gzip input returns an empty string and raises the error event with
        /// "Decompression error" and no Url.
        /// </summary>
        public string ExtractGZip(byte[] data)
        {
            string retVal = string.Empty;

            byte[] dataBuffer = new byte[4096];

            try
            {
                using (Stream fs = new MemoryStream(data))
                {
                    using (GZipInputStream gzipStream = new GZipInputStream(fs))
                    {

                        MemoryStream mem = new MemoryStream();
                        StreamUtils.Copy(gzipStream, mem, dataBuffer);
                        retVal = System.Text.Encoding.UTF8.GetString(mem.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                if (_getStringError != null)
                {
                    Debug.Log("Exception dentro da Unzip " + ex.Message + ":" + ex.Source);
                    _getStringError(this, new GetStringArgs { Value = "Decompression error" });
                }
            }
            return retVal;
        }
        
        /// <summary>
        /// Resumes once Unity marks the request done, whether it succeeded or failed.
        /// </summary>
        private IEnumerator SubmitRequest(WWW www)
		{
            yield return www;
            
            try
            {

                Debug.Log("Retorno: " + www.text);

                if (string.IsNullOrEmpty(www.error) && _getStringCompleted != null && !string.IsNullOrEmpty(www.text))
                {
                    _getStringCompleted(this, new GetStringArgs { Value = www.text, Url = www.url });
                }
                else
                {
                    if (_getStringError != null)
                    {
                        Debug.Log("Erro dentro da SubmitRequest: " + www.url + "erro:"+ www.error + " :Texto: "+ www.text+": getStringCompleted" + (_getStringCompleted == null));
                        _getStringError(this, new GetStringArgs { Value = www.error, Url = www.url });
                    }
                }
                
                
            }
		    catch (Exception ex)
		    {
                // Also reached when a completion handler throws, so that failure is reported as a
                // request error.
                if (_getStringError != null)
                {
                    Debug.Log("Exception dentro da SubmitRequest " + ex.Message + ":" + ex.Source);
                    _getStringError(this, new GetStringArgs { Value = www.error, Url = www.url });
                }
            }
		}

	    public void DownloadFileAsync(string url, string file)
	    {
            // Without a connection, completion is raised with null event arguments and nothing is
            // downloaded, so subscribers must accept a null argument.
            if (!HasConnection)
            {
                if (_downloadCompleted != null)
                {
                    _downloadCompleted(this,null);
                }
                return;
            }
	        
			_fileName = file;
			// Each coroutine keeps its own downloader and file name, so a new call leaves a
			// download still waiting untouched.
			_downloader = new WWW(url);
			_scene.StartCoroutine(DownloadFile(_downloader, _fileName));
	    }


	    private IEnumerator DownloadFile(WWW downloader, string fileName)
		{
            // Raised once, before the wait, so it reports only the starting progress.
            if (_downloadProgress != null)
            {
                // Reads downloader before the null check below, so a null downloader throws here
                // when a progress subscriber exists.
                _downloadProgress(null, new DownloadProgressArgs{Percentage = downloader.progress * 100});
            }

            // A null downloader is reported as a download error and ends the coroutine without the
            // cleanup below.
            if (downloader == null)
            {
                if (_downloadError != null)
                {
                   _downloadError(this, new EventArgs());

                }
				yield break;
            }
            
            // Waits frame by frame until Unity's cache system is ready, then waits on the
            // download.
            while (!Caching.ready)
			{
				yield return null;
			}

			  
			yield return downloader;

            // A request that ends not done or with an error raises the same argument-free error
            // event.
            if (!downloader.isDone)
			{
				if (_downloadError != null)
				{
					_downloadError(this, new EventArgs());
				}
			}
			else if (downloader.error != null)
			{
				if (_downloadError != null)
				{
					_downloadError(this, new EventArgs());
				}
			}
			else
			{
				// The same cloned array goes to SaveAsync and to the completion subscribers.
				// Completion is raised right after SaveAsync returns, with a null sender.
				byte[] bytes = (byte[])downloader.bytes.Clone();

				_fileManager.SaveAsync(fileName, bytes);
				_downloader = null;
				if (_downloadCompleted != null)
				{
					_downloadCompleted(null, new DownloadCompletedArgs { File = bytes });
				}
			}
            // Every path past the null check ends by forcing a collection and waiting for unused
            // assets to unload.
            GC.Collect();
		    yield return Resources.UnloadUnusedAssets();
            
		}

        /// <summary>
        /// Drops every subscriber of all five events at once, including ones added by other
        /// objects.
        /// </summary>
        public void RemoveEventsHandlers()
        {
            _getStringCompleted = null;
            _getStringError = null;
            _downloadCompleted = null;
            _downloadError = null;
            _downloadProgress = null;
        }

	    /// <summary>
	    /// Unlike the other text requests, this posts the form without the custom headers, so
	    /// WWWForm supplies its own. Nothing here reads or writes a cache.
	    /// </summary>
	    public void GetCachedStringAsync(string url, string method, Dictionary<string, string> parameters)
	    {
            WWWForm form = new WWWForm();

            string uri = url + "?";

            for (int i = 0; i < parameters.Keys.Count; i++)
            {
                string key = parameters.Keys.ElementAt(i);
                uri += "&" + key + "=" + parameters[key];
                if (!string.IsNullOrEmpty(parameters[key]))
                    form.AddField(key, parameters[key]);
            }

            WWW www = new WWW(url, form);
            _scene.StartCoroutine(SubmitRequest(www));
	    }

        /// <summary>
        /// NÃO USAR !!
        /// </summary>
	    public void DonwloadGameBundle(string url)
	    {
            // Follows the same no-connection rule as DownloadFileAsync. _fileName holds the bundle
            // URL here, and progress restarts at zero.
            if (!HasConnection)
            {
                if (_downloadCompleted != null)
                {
                    _downloadCompleted(this, null);
                }
                return;
            }
            _fileName = url;
            m_CurrentValue = 0.00;
            _scene.StartCoroutine(Download());
	    }

        /// <summary>
        /// Finishes without raising any event; callers watch CurrentDownloadProgress and
        /// TypedDownloadedResource.
        /// </summary>
        private IEnumerator Download()
        {
            // With BundleVersion 3, the local copy is "Bundles3.unity3d" in the persistent data
            // folder.
            string bundleName = "Bundles" + EvritroConstants.BundleVersion + ".unity3d";
            string fullPath = Application.persistentDataPath + "/" + bundleName;

            if (File.Exists(fullPath))
            {
                byte[] cachedBytes = File.ReadAllBytes(fullPath);
                AssetBundleCreateRequest request = new AssetBundleCreateRequest();
                request = AssetBundle.CreateFromMemory(cachedBytes);

                while (!request.isDone)
                {

                    m_CurrentValue = request.progress;
                    yield return null;
                }

                // Null when the cached bytes do not form a bundle; no download is tried in that
                // case.
                TypedDownloadedResource = request.assetBundle;

                if (TypedDownloadedResource != null) Debug.Log("Sucesso!");
                
            }
            else
            {
                // Removes the bundles cached by earlier versions.
                for (int i = 0; i < EvritroConstants.BundleVersion; i += 1)
                {
                    string name = "Bundles" + i + ".unity3d";
                    string path = Application.persistentDataPath + "/" + name;

                    if (File.Exists(path))
                    {
                        File.Delete(path);
                       
                    }
                }

                // Polls once per frame instead of yielding the request, so progress updates every
                // frame on a 0 to 100 scale.
                WWW downloader = new WWW(_fileName);
                while (!downloader.isDone)
                {
                    m_CurrentValue = downloader.progress * 100;
                    Debug.Log("DownloadProgress: " + downloader.progress);
                    yield return null;
                }
                // Only a download without error is stored as the cache.
                if (string.IsNullOrEmpty(downloader.error))
                    File.WriteAllBytes(fullPath, downloader.bytes);
                TypedDownloadedResource = downloader.assetBundle;

            }



        }

        /// <summary>
        /// The copy shares only the scene: it gets its own file manager and starts with no
        /// subscribers.
        /// </summary>
        public INetworkManager Clone()
        {
            return new NetworkManager(_scene); 
        }

        /// <summary>
        /// Builds the same form and headers as GetStringAsync.
        /// </summary>
        public void GetStringAsync(string url, string method, bool useGZipPack, Dictionary<string, string> parameters)
        {
            WWWForm form = new WWWForm();

            string uri = url + "?";

            for (int i = 0; i < parameters.Keys.Count; i++)
            {
                string key = parameters.Keys.ElementAt(i);
                uri += "&" + key + "=" + parameters[key];
                if (!string.IsNullOrEmpty(parameters[key]))
                    form.AddField(key, parameters[key]);
            }

            Debug.Log(uri + " --- " + form.data.Length);

            Hashtable headers = new Hashtable();

            headers.Add("Accept-Language", ManagerHelper.Hardware.DeviceLanguage);
            headers.Add("Content-type", "application/x-www-form-urlencoded");

            WWW www = new WWW(url, form.data,headers);
            // The flag picks the overload that gunzips the response body when it is set.
            _scene.StartCoroutine(SubmitRequest(www, useGZipPack));
        }

        #endregion
    }
}
