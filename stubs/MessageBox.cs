// Stand-in for the phone's message box (System.Windows.MessageBox): it writes the caption and text
// to the console and, for OK/Cancel, reads the player's answer from standard input. Only y, yes or
// ok confirms; anything else, or the end of input, cancels.
namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK,
        OKCancel
    }

    public enum MessageBoxResult
    {
        OK,
        Cancel
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            if (!string.IsNullOrEmpty(caption))
            {
                Console.WriteLine(caption);
            }
            Console.WriteLine(messageBoxText);
            if (button == MessageBoxButton.OK)
            {
                return MessageBoxResult.OK;
            }

            Console.Write("OK? (y/n) ");
            var answer = Console.ReadLine()?.Trim().ToLowerInvariant();
            return answer == "y" || answer == "yes" || answer == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}
