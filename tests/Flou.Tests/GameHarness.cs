using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Flou.Tests
{
    /// <summary>
    /// Starts the real FlouGame on one dedicated thread (MonoGame binds to the first thread that
    /// uses it), steps it a frame at a time and feeds touches and Back as the phone-input
    /// stand-in does.
    /// </summary>
    public sealed class GameHarness : IDisposable
    {
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
        private static readonly FieldInfo Accumulated = typeof(Game).GetField("_accumulatedElapsedTime", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly FieldInfo Previous = typeof(Game).GetField("_previousTicks", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly FieldInfo Timer = typeof(Game).GetField("_gameTimer", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly FieldInfo Platform = typeof(Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic);

        static GameHarness()
        {
            new Thread(() => { foreach (var action in Work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Runs a test against a new game on the game thread and rethrows what it throws.
        /// </summary>
        public static void Run(Action<GameHarness> test, bool keepSavedData = false)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Work.Add(() =>
                {
                    try
                    {
                        using (var harness = new GameHarness(keepSavedData))
                        {
                            test(harness);
                        }
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        private readonly PhoneInput _input;

        public FlouGame Game { get; private set; }

        private GameHarness(bool keepSavedData)
        {
            // Each game starts as in a new process, on a new install unless kept.
            foreach (var single in new[] { (typeof(SoundController), "_controller"), (typeof(Configuration), "_configuration"), (typeof(Playerdata), "_data") })
                single.Item1.GetField(single.Item2, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            if (!keepSavedData)
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Clear();
            Game = new FlouGame();
            _input = new PhoneInput(Game);
            _input.SetBack(false);
            Game.RunOneFrame();
        }

        /// <summary>
        /// Runs frames of the game's fixed 33 ms step, without waiting for the clock.
        /// </summary>
        public void Step(int frames = 1)
        {
            var platform = Platform.GetValue(Game);
            var pump = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.Instance | BindingFlags.NonPublic);
            for (int i = 0; i < frames; i++)
            {
                pump.Invoke(platform, null);
                Accumulated.SetValue(Game, Game.TargetElapsedTime);
                Previous.SetValue(Game, ((System.Diagnostics.Stopwatch)Timer.GetValue(Game)).Elapsed.Ticks);
                Game.Tick();
            }
        }

        public void Touch(int id, TouchLocationState state, Vector2 position)
        {
            PhoneInput.Touch(id, state, position);
        }

        /// <summary>
        /// A finger pressed and released at one point, a frame apart.
        /// </summary>
        public void Tap(float x, float y)
        {
            Touch(1, TouchLocationState.Pressed, new Vector2(x, y));
            Step();
            Touch(1, TouchLocationState.Released, new Vector2(x, y));
            Step(2);
        }

        /// <summary>
        /// Presses Back for one frame, as the stand-in does for a press of Escape.
        /// </summary>
        public void Back()
        {
            _input.SetBack(true);
            Step();
            _input.SetBack(false);
            Step();
        }

        /// <summary>
        /// Reads a private field of one of the game's objects.
        /// </summary>
        public static T Get<T>(object owner, string field)
        {
            var type = owner.GetType();
            FieldInfo info = null;
            while (info == null && type != null)
            {
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                type = type.BaseType;
            }
            return (T)info.GetValue(owner);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
