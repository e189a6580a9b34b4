/*
 * Creates the game, adds a PhoneInput component, runs it and disposes it on exit.
 */
using System;

namespace Flou
{
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            using (var game = new FlouGame())
            {
                game.Components.Add(new Stubs.PhoneInput(game));
                game.Run();
            }
        }
    }
}
