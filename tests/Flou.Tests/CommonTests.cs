/*
 * Checks the start menu's animations inside a running game, and the Animation class and the easing
 * functions on their own. The menu test runs the game through GameHarness, reads the start menu's
 * private animations by field name and watches them over 70 frames. The other tests drive
 * Animation directly through the Update helper, which hands over one GameTime whose elapsed time
 * is the given number of milliseconds, so each expected frame follows from the frame time and the
 * frame count. The easing test checks each function's end values and the overshoot of the Back
 * functions.
 */
using System;
using Common.Animation;
using Common.Easing;
using Flou.MainMenu;
using Microsoft.Xna.Framework;
using Xunit;

namespace Flou.Tests
{
    public class CommonTests
    {
        [Fact]
        public void MainMenuFigureIconsAndLetsGoAnimate()
        {
            GameHarness.Run(h =>
            {
                h.Step(3);
                // The harness reads the game's private current game part, which after three frames
                // is expected to be the start menu.
                var menu = GameHarness.Get<StartMenu>(h.Game, "_currentGamepart");
                var names = new[] { "_flouAnim", "_flow", "_smash" };
                var anims = Array.ConvertAll(names, n => GameHarness.Get<Animation>(menu, n));
                var first = Array.ConvertAll(anims, a => a.CurrentRectangle);
                var moved = new bool[anims.Length];
                var letsGo = GameHarness.Get<Animation>(menu, "_letsGoAnim");
                Assert.Equal(0, letsGo.CurrentFrame);
                // Each rectangle is compared before every step, and moved only ever turns true, so
                // an animation that comes back to its first frame still counts as moved.
                for (int frame = 0; frame < 70; frame++, h.Step())
                    for (int i = 0; i < anims.Length; i++)
                        moved[i] |= anims[i].CurrentRectangle != first[i];
                Assert.Equal(new[] { true, true, true }, moved);
                Assert.True(letsGo.CurrentFrame > 0);
            });
        }

        [Fact]
        public void PlayOnceStopsOnItsLastFrameLoopWrapsAndStaticNeverMoves()
        {
            // A LoopOnce animation of five frames given 1000 ms in one update ends on frame 4, its
            // last, and a further update leaves it there.
            var once = new Animation(null, 5) { LoopOptions = LoopOptions.LoopOnce };
            once.Play();
            Update(once, 1000);
            Assert.Equal(4, once.CurrentFrame);
            Update(once, 1000);
            Assert.Equal(4, once.CurrentFrame);

            // With no FrameTime set, the test expects 40 ms a frame: 4 × 40 = 160 ms reaches frame
            // 4, and 40 ms more wraps to 0.
            var loop = new Animation(null, 5) { LoopOptions = LoopOptions.LoopInfinite };
            loop.Play();
            Update(loop, 4 * 40);
            Assert.Equal(4, loop.CurrentFrame);
            Update(loop, 40);
            Assert.Equal(0, loop.CurrentFrame);

            // NoPlayBack keeps the frame it was set to, even after Play.
            var still = new Animation(null, 5) { LoopOptions = LoopOptions.NoPlayBack, CurrentFrame = 2 };
            still.Play();
            Update(still, 1000);
            Assert.Equal(2, still.CurrentFrame);
        }

        [Fact]
        public void StopKeepsTheFrameAndASetFrameShowsAndPlaysOn()
        {
            // As the runner's box: plays to frame 6, is stopped, set to 7 and played to the end.
            var box = new Animation(null, 10) { FrameWidth = 10, FrameHeight = 20, RowLength = 4, FrameTime = 50 };
            box.Play();
            Update(box, 6 * 50);
            box.Stop();
            Update(box, 500);
            Assert.Equal(6, box.CurrentFrame);
            box.CurrentFrame = 7;
            // With RowLength 4, frame 7 is row 1, column 3, so x = 3 × 10 = 30 and y = 1 × 20 =
            // 20.
            Assert.Equal(new Rectangle(30, 20, 10, 20), box.CurrentRectangle);
            box.Play();
            Update(box, 1000);
            // Played on from frame 7 for 1000 ms, the box is expected to stop on frame 9, the last
            // of its ten frames.
            Assert.Equal(9, box.CurrentFrame);

            var list = new[] { new Rectangle(0, 0, 5, 5), new Rectangle(7, 1, 9, 4) };
            // A RectangleList takes the place of the grid: frame 1 shows the listed rectangle and
            // not one worked out from FrameWidth and FrameHeight.
            var listed = new Animation(null, 2) { RectangleList = list, FrameWidth = 10, FrameHeight = 20, CurrentFrame = 1 };
            Assert.Equal(list[1], listed.CurrentRectangle);
        }

        [Fact]
        public void PingPongTurnsAtBothEnds()
        {
            // Between StartFrame 1 and EndFrame 3, each 40 ms update moves one frame and turns at
            // each end without showing that end twice: 2, 3, 2, 1, and then the same again.
            var anim = new Animation(null, 6) { LoopOptions = LoopOptions.ForwardAndBackward, StartFrame = 1, EndFrame = 3, CurrentFrame = 1 };
            anim.Play();
            var seen = new int[8];
            for (int i = 0; i < seen.Length; i++)
            {
                Update(anim, 40);
                seen[i] = anim.CurrentFrame;
            }
            Assert.Equal(new[] { 2, 3, 2, 1, 2, 3, 2, 1 }, seen);
        }

        [Fact]
        public void EasingsStartAtBAndEndAtBPlusC()
        {
            var easings = new Func<float, float, float, float, float>[] { Linear.EaseNone, Back.EaseIn, Back.EaseOut, Quartic.EaseIn, Quartic.EaseOut };
            foreach (var ease in easings)
            {
                // Each easing takes (t, b, c, d): at t 0 it must give b = -30, and at t = d = 400
                // it must give b + c = -30 + 250 = 220.
                Assert.Equal(-30f, ease(0, -30, 250, 400), 3);
                Assert.Equal(220f, ease(400, -30, 250, 400), 3);
            }
            // Back overshoots: EaseIn dips below b early in its run, and EaseOut passes b + c late
            // in it.
            Assert.True(Back.EaseIn(100, 0, 1, 400) < 0 && Back.EaseOut(300, 0, 1, 400) > 1);
        }

        private static void Update(Animation anim, int milliseconds)
        {
            anim.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(milliseconds)));
        }
    }
}
