/*
 * Lazily creates one shared leaderboard client and exposes the fixed keys of the three boards that
 * callers pass along with it. Before the first client is initialized, it sets the unique-id
 * strategy to the user id.
 */
using Mogade.WindowsPhone;

namespace Flou.Mogade
{
    public class MogadeConnection
    {
        private static IMogadeClient _current;
        private const string ApiKey = "YOUR_MOGADE_API_KEY";
        private const string Secret = "YOUR_MOGADE_SECRET";

        public static string AsteroidLeaderBoardKey
        {
            get
            {
                return "50168e96563d8a731600e7b8";
            }
        }
        public static string BuildLeaderBoardKey
        {
            get
            {
                return "50168eb0563d8a732e00e902";
            }
        }
        public static string FlowLeaderBoardKey
        {
            get
            {
                return "50168ea3563d8a732e00e901";
            }
        }

        public static IMogadeClient GetInstance()
        {
            // Configuration runs only on the first call and before Initialize, so later calls
            // return the same client without reconfiguring it.
            if (_current == null)
            {
                MogadeConfiguration.Configuration(c =>
                {
                    c.UsingUniqueIdStrategy(UniqueIdStrategy.UserId);
                });

                _current = MogadeClient.Initialize(ApiKey, Secret);
            }
            return _current;
        }
    }
}
