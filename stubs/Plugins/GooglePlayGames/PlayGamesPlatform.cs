// Stand-in for Google Play Games (PlayGamesPlatform): once activated it is Social.Active; the
// local user and score reports go on to the platform that was active before, and the leaderboards
// shown are recorded.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        /// <summary>The leaderboard ids ShowLeaderboardUI was asked for.</summary>
        public readonly List<string> LeaderboardsShown = new List<string>();

        private readonly ISocialPlatform previous;

        private PlayGamesPlatform(ISocialPlatform previous)
        {
            this.previous = previous;
        }

        public static PlayGamesPlatform Activate()
        {
            PlayGamesPlatform platform = Social.Active as PlayGamesPlatform;
            if (platform == null)
            {
                platform = new PlayGamesPlatform(Social.Active);
                Social.Active = platform;
            }
            return platform;
        }

        public ILocalUser localUser
        {
            get { return previous.localUser; }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            previous.ReportScore(score, board, callback);
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            LeaderboardsShown.Add(leaderboardId);
        }
    }
}
