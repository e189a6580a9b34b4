// Stand-in for the phone's browser launcher (Microsoft.Phone.Tasks.WebBrowserTask): it writes the
// address it would open to the console.
using System;

namespace Microsoft.Phone.Tasks
{
    public sealed class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            Console.WriteLine("Open in browser: " + Uri);
        }
    }
}
