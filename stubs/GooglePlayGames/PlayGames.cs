// Stands in for Google Play Games: a local player; best scores and achievements kept in memory and printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        class LocalUser : ILocalUser
        {
            /// <summary>
            /// Sign-in always succeeds here, unlike Play Games, where it can fail or be cancelled.
            /// </summary>
            public void Authenticate(Action<bool> callback) => callback?.Invoke(true);
        }

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }

        public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
        public readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
        public ILocalUser localUser { get; } = new LocalUser();

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!Scores.TryGetValue(board, out long best) || score > best) Scores[board] = score;
            Debug.Log("[leaderboard] " + board + " " + score);
            callback?.Invoke(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!Achievements.TryGetValue(achievementID, out double had) || progress > had) Achievements[achievementID] = progress;
            Debug.Log("[achievement] " + achievementID + " " + progress.ToString(CultureInfo.InvariantCulture));
            callback?.Invoke(true);
        }

        /// <summary>
        /// Only logs the kept best score, where the real call opens the leaderboard screen.
        /// </summary>
        public void ShowLeaderboardUI(string board) =>
            Debug.Log("[leaderboard] " + board + ": " + (Scores.TryGetValue(board, out long best) ? best.ToString() : "none"));
    }
}
