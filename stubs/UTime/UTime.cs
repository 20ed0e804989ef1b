// Stands in for UTime (network time): reads the Date header of the server named by UTIME_URL.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace Assets.UTime
{
    public static class UTime
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        static readonly List<(Task<DateTime?> task, Action<DateTime?> done)> pending = new List<(Task<DateTime?>, Action<DateTime?>)>();

        public static void GetUtcTimeAsync(Action<bool, string, DateTime> callback) =>
            Ask(t => callback(t.HasValue, t.HasValue ? null : "no connection", t ?? DateTime.MinValue));

        public static void HasConnection(Action<bool> callback) => Ask(t => callback(t.HasValue));

        static void Ask(Action<DateTime?> done)
        {
            string url = Environment.GetEnvironmentVariable("UTIME_URL");
            Task<DateTime?> task = string.IsNullOrEmpty(url) ? Task.FromResult<DateTime?>(null) : Task.Run(async () =>
            {
                try { using var answer = await http.GetAsync(url); return answer.Headers.Date?.UtcDateTime; }
                catch { return (DateTime?)null; }
            });
            if (pending.Count == 0) Engine.FrameStarted += Poll;
            pending.Add((task, done));
        }

        static void Poll()
        {
            var finished = pending.FindAll(p => p.task.IsCompleted);
            foreach (var p in finished) pending.Remove(p);
            if (pending.Count == 0) Engine.FrameStarted -= Poll;
            foreach (var p in finished) p.done(p.task.Result);
        }
    }
}
