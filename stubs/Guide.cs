// Stand-in for the phone's on-screen keyboard (XNA GamerServices Guide) on the console: it writes
// the title and description, reads one line from standard input on a background thread, and is
// visible until the line (or the end of input, which counts as cancelled) has come. The console
// cannot put a default text into the line, so defaultText is not offered.
using System;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        private static volatile bool _isVisible;

        public static bool IsVisible
        {
            get { return _isVisible; }
        }

        /// <summary>
        /// Returns at once; the callback runs on a pool thread once the line has been read, after
        /// IsVisible has turned false again.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
                                                          string defaultText, AsyncCallback callback, object state)
        {
            _isVisible = true;
            var input = Task.Factory.StartNew(s =>
            {
                Console.WriteLine(title);
                Console.WriteLine(description);
                var line = Console.ReadLine();
                _isVisible = false;
                return line;
            }, state, TaskCreationOptions.LongRunning);
            if (callback != null)
            {
                input.ContinueWith(t => callback(t));
            }
            return input;
        }

        /// <summary>
        /// The line read, or null if the input ended (cancelled); waits for it if not read yet.
        /// </summary>
        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((Task<string>)result).Result;
        }
    }
}
