// Stand-in for the Mogade leaderboard client library and its online service: the client keeps
// every board's scores in memory (shared by all clients of the process), saves a score unless the
// service would refuse it (a name that is empty or only spaces), and reads a board best first.
// Callbacks are called at once on the calling thread.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mogade
{
    public class Score
    {
        public string UserName { get; set; }
        public long Points { get; set; }
        public string Data { get; set; }
        public DateTime Dated { get; set; }
    }

    /// <summary>
    /// What the service answers about a saved score; the game only passes it on.
    /// </summary>
    public class SavedScore
    {
    }

    public class Response<T>
    {
        public bool Success { get; set; }
        public T Data { get; set; }
    }
}

namespace Mogade.WindowsPhone
{
    public enum UniqueIdStrategy
    {
        UserId
    }

    public class MogadeConfiguration
    {
        private static readonly MogadeConfiguration Current = new MogadeConfiguration();

        public static void Configuration(Action<MogadeConfiguration> configure)
        {
            configure(Current);
        }

        /// <summary>
        /// The in-memory service keeps every score and needs no identity of the device's user.
        /// </summary>
        public MogadeConfiguration UsingUniqueIdStrategy(UniqueIdStrategy strategy)
        {
            return this;
        }
    }

    public interface IMogadeClient
    {
        void SaveScore(string leaderboardId, Score score, Action<Response<SavedScore>> callback);
        void GetLeaderboard(string leaderboardId, Action<Response<IList<Score>>> callback);
    }

    public class MogadeClient : IMogadeClient
    {
        /// <summary>
        /// The service's boards by leaderboard id, each in the order the scores came in.
        /// </summary>
        private static readonly Dictionary<string, List<Score>> Boards = new Dictionary<string, List<Score>>();

        public static IMogadeClient Initialize(string gameKey, string secret)
        {
            return new MogadeClient();
        }

        public void SaveScore(string leaderboardId, Score score, Action<Response<SavedScore>> callback)
        {
            var saved = !string.IsNullOrWhiteSpace(score.UserName);
            if (saved)
            {
                lock (Boards)
                {
                    List<Score> board;
                    if (!Boards.TryGetValue(leaderboardId, out board))
                    {
                        Boards[leaderboardId] = board = new List<Score>();
                    }
                    board.Add(new Score { UserName = score.UserName, Points = score.Points, Data = score.Data, Dated = score.Dated });
                }
            }
            callback(new Response<SavedScore> { Success = saved, Data = saved ? new SavedScore() : null });
        }

        /// <summary>
        /// Answers with a new list of the board's scores, highest points first; equal points keep
        /// the order they were saved in. An unknown board is empty.
        /// </summary>
        public void GetLeaderboard(string leaderboardId, Action<Response<IList<Score>>> callback)
        {
            List<Score> scores;
            lock (Boards)
            {
                List<Score> board;
                scores = Boards.TryGetValue(leaderboardId, out board)
                             ? board.OrderByDescending(s => s.Points).ToList()
                             : new List<Score>();
            }
            callback(new Response<IList<Score>> { Success = true, Data = scores });
        }
    }
}
