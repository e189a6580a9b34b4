/*
 * Checks the sliding puzzle's tap rules and how a solved puzzle ends, and that the screen capturer
 * writes a readable JPEG. Start gives a SliderGame its content once, switches the game to it and
 * returns its inner slider object, whose private grid, free and position fields the tests read and
 * write directly. The grid is indexed [row, column], free holds the gap as (column, row), and the
 * value 16 marks the gap. The capture test draws known colours into the capturer's target, saves
 * it, and reads the file back from the Pictures folder.
 */
using System;
using System.IO;
using System.Linq;
using Common.Capture;
using Flou.MainMenu;
using Flou.Slider;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Flou.Tests
{
    public class SliderCaptureTests
    {
        [Fact]
        public void TapInTheGapsRowOrColumnSlidesTheTilesAndElsewhereNothing()
        {
            GameHarness.Run(h =>
            {
                // Seed 1 gave an order that cannot be solved before the scramble set its parity right.
                var slider = Start(h, new SliderGame { RandomSeed = 1 });
                var free = GameHarness.Get<Vector2>(slider, "free");
                var order = GameHarness.Get<int[,]>(slider, "grid").Cast<int>().ToArray();
                // With the gap counted as tile 16, a 4 by 4 puzzle is solvable when inversions
                // plus the gap's distance from the bottom-right, (3 - x) + (3 - y) = 6 - x - y, is
                // even; a gap at (1, 2) starts the sum at 3.
                int parity = (int)(6 - free.X - free.Y);
                for (int a = 0; a < 16; a++)
                    for (int b = a + 1; b < 16; b++)
                        parity += order[a] > order[b] ? 1 : 0;
                Assert.Equal(0, parity % 2);
                // Targets lie on the far side of the gap: column 0 or 1 gives 3, otherwise 0, so
                // each tap moves at least two tiles.
                int x = (int)free.X, y = (int)free.Y, tx = x < 2 ? 3 : 0, ty = y < 2 ? 3 : 0;

                var before = Line(slider, y, true);
                TapCell(h, slider, tx, y);
                Assert.Equal(16, GameHarness.Get<int[,]>(slider, "grid")[y, tx]);
                // Apart from the gap's new place the row keeps its tiles in order, so they slid
                // rather than swapped.
                Assert.Equal(before.Where(t => t != 16), Line(slider, y, true).Where(t => t != 16));
                var sparkles = GameHarness.Get<System.Collections.IList>(GameHarness.Get<object>(slider, "_particleEngine"), "_particles");
                bool sparkled = false;
                // Particles can appear and fade within a few frames, so one showing in any of five
                // frames counts.
                for (int i = 0; i < 5; i++, h.Step())
                    sparkled |= sparkles.Count > 0;
                Assert.True(sparkled);

                before = Line(slider, tx, false);
                // The gap now sits in column tx, so the second tap slides along that column.
                TapCell(h, slider, tx, ty);
                Assert.Equal(16, GameHarness.Get<int[,]>(slider, "grid")[ty, tx]);
                Assert.Equal(before.Where(t => t != 16), Line(slider, tx, false).Where(t => t != 16));

                var grid = (int[,])GameHarness.Get<int[,]>(slider, "grid").Clone();
                // A cell one step off the gap in both row and column shares no line with it, so
                // the grid must stay as it was.
                TapCell(h, slider, (tx + 1) % 4, (ty + 1) % 4);
                Assert.Equal(grid, GameHarness.Get<int[,]>(slider, "grid"));
            });
        }

        [Fact]
        public void SolvedPuzzleReturnsToTheMainMenuOrToTheStoryMap()
        {
            GameHarness.Run(h =>
            {
                var game = new SliderGame { RandomSeed = 5 };
                TapLastTileHome(h, Start(h, game));
                h.Step(14);
                Assert.IsType<StartMenu>(GameHarness.Get<IGamepart>(h.Game, "_currentGamepart"));

                // With Level set to 2 the same game must finish on FlouGame.Menu instead of the
                // start menu; Start reuses its loaded content.
                game.Level = 2;
                TapLastTileHome(h, Start(h, game));
                h.Step(14);
                Assert.Same(FlouGame.Menu, GameHarness.Get<IGamepart>(h.Game, "_currentGamepart"));
            });
        }

        [Fact]
        public void CapturerSavesItsRenderTargetAsAJpegPicture()
        {
            GameHarness.Run(h =>
            {
                var device = h.Game.GraphicsDevice;
                var capturer = new ScreenCapturer("capturetest-", device, 120, 90);
                var white = new Texture2D(device, 1, 1);
                white.SetData(new[] { Color.White });
                using (var batch = new SpriteBatch(device))
                {
                    device.SetRenderTarget(capturer.RenderTarget);
                    device.Clear(new Color(200, 40, 60));
                    batch.Begin();
                    // A white texel tinted with a colour draws that colour, so columns 60 to 119
                    // hold the drawn colour over the cleared one.
                    batch.Draw(white, new Rectangle(60, 0, 60, 90), new Color(30, 90, 220));
                    batch.End();
                    device.SetRenderTarget(null);
                }

                capturer.SaveFrameAsJpeg();

                var folder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                // Exactly one file with the prefix must exist; the finally deletes it so the next
                // run again finds only its own.
                var file = Assert.Single(Directory.GetFiles(folder, "capturetest-*.jpg"));
                try
                {
                    Texture2D saved;
                    using (var stream = File.OpenRead(file))
                        saved = Texture2D.FromStream(device, stream);
                    Assert.Equal(new Point(120, 90), new Point(saved.Width, saved.Height));
                    var pixels = new Color[120 * 90];
                    saved.GetData(pixels);
                    // Index is row * 120 + column: row 45, column 20 lies in the cleared left
                    // half, column 100 in the drawn right half.
                    AssertNear(new Color(200, 40, 60), pixels[45 * 120 + 20]);
                    AssertNear(new Color(30, 90, 220), pixels[45 * 120 + 100]);
                }
                finally
                {
                    File.Delete(file);
                }
            });
        }

        /// <summary>
        /// Gives the puzzle its content and hands it to the game, as a menu entry would.
        /// </summary>
        private static object Start(GameHarness h, SliderGame game)
        {
            // Content is loaded only the first time a SliderGame starts; its slider field stays
            // null until then.
            if (GameHarness.Get<object>(game, "slider") == null)
                h.Game.InitializeGamePart(game);
            h.Game.GotoGamePart(GameStage.Thirdmode, game);
            h.Step(14);
            Assert.Same(game, GameHarness.Get<IGamepart>(h.Game, "_currentGamepart"));
            return GameHarness.Get<object>(game, "slider");
        }

        private static void TapCell(GameHarness h, object slider, int x, int y)
        {
            var position = GameHarness.Get<Vector2>(slider, "position");
            // Aims at the middle of a cell, with cells 110 pixels apart from the slider's
            // position: column 3 lands at position.X + 385.
            h.Tap(position.X + x * 110 + 55, position.Y + y * 110 + 55);
        }

        private static int[] Line(object slider, int index, bool row)
        {
            var grid = GameHarness.Get<int[,]>(slider, "grid");
            return Enumerable.Range(0, 4).Select(i => row ? grid[index, i] : grid[i, index]).ToArray();
        }

        /// <summary>
        /// Puts the tiles in order but for 15 and the gap swapped, then taps 15 into place.
        /// </summary>
        private static void TapLastTileHome(GameHarness h, object slider)
        {
            // The grid is the slider's own array, so writing into it changes the puzzle in place.
            var grid = GameHarness.Get<int[,]>(slider, "grid");
            for (int i = 0; i < 16; i++)
                grid[i / 4, i % 4] = i + 1;
            // Row 3 now reads 13, 14, gap, 15, and free is set to (2, 3) to match, since the
            // slider keeps the gap's place apart from the grid.
            grid[3, 2] = 16;
            grid[3, 3] = 15;
            slider.GetType().GetField("free", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(slider, new Vector2(2, 3));
            h.Step();
            // One frame with the near-solved grid must not mark it complete, so the final tap is
            // what solves it.
            Assert.False(GameHarness.Get<bool>(slider, "complete"));
            TapCell(h, slider, 3, 3);
        }

        private static void AssertNear(Color expected, Color actual)
        {
            // JPEG compression shifts colours, so each channel may differ by up to 19.
            Assert.True(Math.Abs(expected.R - actual.R) < 20 && Math.Abs(expected.G - actual.G) < 20 && Math.Abs(expected.B - actual.B) < 20,
                        $"expected about {expected}, got {actual}");
        }
    }
}
