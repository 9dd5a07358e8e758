// Stand-in for Unity's Social API and the Google Play Games plugin: a local player and leaderboard, no network.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>
        /// Active is a plain auto-property here, so until Activate sets it, localUser and the two
        /// calls throw on null; Unity's Social.Active instead falls back to a default local
        /// platform.
        /// </summary>
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;
        private readonly LocalUser user = new LocalUser();
        private readonly List<string> boards = new List<string>();
        private readonly Dictionary<string, long> best = new Dictionary<string, long>();

        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());

        // A new client each time, so a fresh run starts signed out with empty leaderboards.
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { instance = new PlayGamesPlatform(); }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser => user;

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated) { callback?.Invoke(false); return; }
            if (!best.ContainsKey(board)) { boards.Add(board); best[board] = score; }
            else if (score > best[board]) best[board] = score;
            callback?.Invoke(true);
        }

        /// <summary>
        /// Prints each board's best score through Host instead of opening the plugin's leaderboard
        /// screen.
        /// </summary>
        public void ShowLeaderboardUI()
        {
            if (boards.Count == 0) Host.Print("leaderboard: no scores yet");
            foreach (var board in boards) Host.Print("leaderboard " + board + ": " + best[board]);
        }

        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public string id => "local";
            public string userName => "Player";

            /// <summary>
            /// Sign-in always succeeds at once, with no UI or network, whereas the real plugin can
            /// report failure.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback?.Invoke(true);
            }
        }
    }
}
