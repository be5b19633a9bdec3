/*
 * Keeps an encrypted local score history and talks to an online score service. SubmitScore loads
 * the local file, appends the new score, re-encrypts and saves it, then either submits online or
 * goes straight to fetching the ranking. Ranking results reach subscribers of OnGetRankCompleted.
 * Each async call is preceded by subscribing a handler that detaches itself on completion, and
 * _score carries the submitted value from SubmitScore to the load callback.
 */
using System.Collections.Generic;
using Velvetra.Device.Engine.Services;
using Velvetra.Device.Engine.IO;
using System.Text;
using System.IO;
using Velvetra.Device.Engine;

namespace Velvetra.Game.CaveCoasterScore
{
	public class VelvetraScoreManager
	{
		/// <summary>
		/// Load callbacks compare against this name to ignore completions for other files.
		/// </summary>
		private const string LOCALSCORE = "Localscore.evritro";
		private GetRankCompleted _getRankCompleted;

		public VelvetraScoreManager()
		{
		}

		public void GetScore()
		{
			// Subscribing before starting the request keeps the completion from being missed.
			Device.Engine.ManagerHelper.VelvetraScore.OnRetrieveScoreCompleted += new Device.Engine.Services.VelvetraScoreManager.RetrieveScoreCompleted(VelvetraScore_OnRetrieveScoreCompleted);
			Device.Engine.ManagerHelper.VelvetraScore.RetrieveScoreAsync(new Device.Engine.Services.RetrieveScoreRequest()
			{
				VelvetraIDKey = ManagerHelper.VelvetraID.CurrentUser != null ? ManagerHelper.VelvetraID.CurrentUser.VelvetraIDKey : string.Empty
			});
		}
		/// <summary>
		/// Reads the whole stream from position 0 as UTF-8 and returns it decrypted; a null stream
		/// leaves the text empty before decryption.
		/// </summary>
		private string ReadLocalScore(Stream fileStream)
		{
			string scoreContent = string.Empty;
			if (fileStream != null)
			{
				byte[] Fbytes = new byte[fileStream.Length];
				fileStream.Position = 0;
				fileStream.Read(Fbytes, 0, Fbytes.Length);
				scoreContent = Encoding.UTF8.GetString(Fbytes, 0, Fbytes.Length);
			}
			scoreContent = ManagerHelper.Cryptography.DecryptString(scoreContent);

			return scoreContent;
		}
		/// <summary>
		/// Holds the value from SubmitScore until the file load completes, so a second submit
		/// before then overwrites it.
		/// </summary>
		private int _score;
		public void SubmitScore(int score)
		{
			_score = score;
			ManagerHelper.File.OnLoadFileCompleted += File_OnLoadFileCompleted_Save;
			ManagerHelper.File.LoadAsync(LOCALSCORE);
		}
		private void File_OnLoadFileCompleted_Save(object sender, LoadFileArgs e)
		{
			// The load event is shared, so this handler stays attached until a completion for this
			// file arrives.
			if (e.FileName == LOCALSCORE)
			{
				ManagerHelper.File.OnLoadFileCompleted -= File_OnLoadFileCompleted_Save;
				string scoreContent = string.Empty;
				if (e.FileStream != null)
				{
					var ms = new System.IO.MemoryStream(e.FileStream);
					scoreContent = ReadLocalScore(ms);
				}
				// One entry per submit: existing ",10;" with a score of 25 becomes ",10;,25;".
				string newContent = scoreContent + "," + _score + ";";
				byte[] Fbytes = Encoding.UTF8.GetBytes(ManagerHelper.Cryptography.EncryptString(newContent));

				ManagerHelper.File.OnSaveFileCompleted += new SaveFileCompleted(File_OnSaveFileCompleted);
				ManagerHelper.File.SaveAsync(LOCALSCORE, Fbytes);
				// Online submission needs both a connection and a signed-in user; otherwise the
				// ranking is fetched without submitting.
				if (ManagerHelper.Network.HasConnection && ManagerHelper.VelvetraID.CurrentUser != null)
				{
					Device.Engine.ManagerHelper.VelvetraScore.OnSubmitScoreCompleted += new Device.Engine.Services.VelvetraScoreManager.SubmitScoreCompleted(VelvetraScore_OnSubmitScoreCompleted);
					Device.Engine.ManagerHelper.VelvetraScore.SubmitScoreAsync(new Device.Engine.Services.SubmitScoreRequest()
					{
						AuthToken = ManagerHelper.VelvetraID.CurrentUser.AuthToken,
						Score = _score,
						VelvetraID = Velvetra.Device.Engine.ManagerHelper.VelvetraID.CurrentUser.VelvetraIDKey
					});
				}
				else
				{
					Show(false);
				}
			}
		}
		
		void VelvetraScore_OnSubmitScoreCompleted(object sender, SubmitScoreArgs e)
		{
			// Both return codes lead to the same ranking refresh.
			if (e.ScoreReturnCode == 0)
			{
				Show(false);
			}
			else
			{
				Show(false);
			}
		}
		public event GetRankCompleted OnGetRankCompleted
		{
			add{_getRankCompleted += value;}
			remove{_getRankCompleted -= value;}
		}

		private void File_OnSaveFileCompleted(object sender, SaveFileArgs e)
		{
			UnityEngine.Debug.Log("LocalScore Gravado com sucesos! " + e.FileName);
		}
		
		
		public void Show(bool friendsOnly)
		{			
			RetrieveGlobalScore(friendsOnly);
		}
		
		private void RetrieveGlobalScore(bool friendsOnly)
		{
			Device.Engine.ManagerHelper.VelvetraScore.OnRetrieveScoreCompleted += new Device.Engine.Services.VelvetraScoreManager.RetrieveScoreCompleted(VelvetraScore_OnRetrieveScoreCompleted);
			// The friends view sends the current user's key, or an empty key if nobody is signed
			// in; the global view always sends an empty key.
			if(friendsOnly){
				Device.Engine.ManagerHelper.VelvetraScore.RetrieveScoreAsync(new Device.Engine.Services.RetrieveScoreRequest()
				{
					VelvetraIDKey = ManagerHelper.VelvetraID.CurrentUser != null ? ManagerHelper.VelvetraID.CurrentUser.VelvetraIDKey : string.Empty
				});
			}else{
				Device.Engine.ManagerHelper.VelvetraScore.RetrieveScoreAsync(new Device.Engine.Services.RetrieveScoreRequest()
				{
					VelvetraIDKey = string.Empty
				});
			}
		}
		private void RetrieveLocalScore()
		{			
			ManagerHelper.File.OnLoadFileCompleted += new LoadFileCompleted(File_OnLoadFileCompleted);
			ManagerHelper.File.LoadAsync(LOCALSCORE);
		}
		private void File_OnLoadFileCompleted(object sender, LoadFileArgs e)
		{
			// Detaches before the name check, so a completion for another file also ends this
			// listener.
			ManagerHelper.File.OnLoadFileCompleted -= File_OnLoadFileCompleted;
			if (e.FileName == LOCALSCORE)
			{
				string scoreContent = string.Empty;
				if (e.FileStream != null)
				{
					var ms = new System.IO.MemoryStream(e.FileStream);
					scoreContent = ReadLocalScore(ms);
				}
			}			
		}
		private void VelvetraScore_OnRetrieveScoreCompleted(object sender, RetrieveScoreArgs e)
		{			
			// A new delegate for the same method and target compares equal, so this removes one
			// earlier subscription.
			Device.Engine.ManagerHelper.VelvetraScore.OnRetrieveScoreCompleted -= new Device.Engine.Services.VelvetraScoreManager.RetrieveScoreCompleted(VelvetraScore_OnRetrieveScoreCompleted);
			switch (e.ScoreReturnCode)
			{
			case 0:
				UnityEngine.Debug.Log("sucess");
				// Return code 0 passes the service items through; any other code reports failure
				// with an empty list.
				if (_getRankCompleted != null)
					_getRankCompleted(true, e.Items);
				break;
			default:
				if (_getRankCompleted != null)
					_getRankCompleted(false, new List<ScoreItem>());
				UnityEngine.Debug.Log("Error when retrieve score: " + e.ScoreReturnCode);
				break;
			}
		}
			
		public delegate void GetRankCompleted(bool sucess, List<ScoreItem> scoreItens); 

	}
}
