/*
 * Exercises the main menu's settings panel and the singletons behind it: Configuration for music,
 * effects and hand mode, Playerdata for progress, and SoundController for playback. ShowPanel
 * opens the panel and waits out its slide, and Shows renders the panel alone into an off-screen
 * target to tell which button art sits at a point. Console input and output are swapped where the
 * game asks or reports through them, each time restored in a finally block. Two tests run a pair
 * of games so that what the first saves on exit is what the second loads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Flou.MainMenu;
using Flou.StoryMenu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Flou.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void PanelSlidesInTogglesEachSettingAndItsButtonAndHidesOnTheRightHalf()
        {
            GameHarness.Run(h =>
            {
                var ui = ShowPanel(h);
                // Before any tap each row shows its on or right-hand art; the three taps then flip
                // music, effects and hand mode together.
                Assert.True(Shows(h, ui, "_musicOnButton", 150, 170) && Shows(h, ui, "_fxOnTex", 150, 228) && Shows(h, ui, "_rightieButton", 150, 283));

                h.Tap(150, 170);
                h.Tap(150, 228);
                h.Tap(150, 283);
                Assert.True(Configuration.Current.IsMusicMuted);
                Assert.False(Configuration.Current.SoundEffectsOn);
                Assert.True(Configuration.Current.IsLeftieModeSelected);
                // Each toggle must change both the Configuration value and the art drawn for its
                // button.
                Assert.True(Shows(h, ui, "_mutebutton", 150, 170) && Shows(h, ui, "_fxOffTex", 150, 228) && Shows(h, ui, "_leftieButton", 150, 283));

                var output = new StringWriter();
                var console = Console.Out;
                // Captured so the link written by the tap can be searched for in the output.
                Console.SetOut(output);
                try
                {
                    h.Tap(200, 430);
                }
                finally
                {
                    Console.SetOut(console);
                }
                Assert.Contains("http://www.facebook.com/samplestudio", output.ToString());

                h.Tap(600, 50);
                Assert.False(ui.IsVisible);
                // Hidden at once, the panel still slides out; fourteen frames bring it to -410,
                // parked off the left edge.
                h.Step(14);
                Assert.Equal(-410, GameHarness.Get<Vector2>(ui, "_position").X);
            });
        }

        [Fact]
        public void HidingAsTheSlideInEndsStillParksThePanelOffScreen()
        {
            GameHarness.Run(h =>
            {
                h.Step(3);
                var ui = GameHarness.Get<ConfigurationUI>(GameHarness.Get<StartMenu>(h.Game, "_mainMenu"), "_configurationUi");
                // The first tap and ten steps make thirteen frames, so the second press lands on
                // the fourteenth, near the end of the slide-in; thirty more frames must leave the
                // panel at -410 with _ismoving cleared.
                h.Tap(40, 40);
                h.Step(10);
                h.Tap(40, 40);
                h.Step(30);
                Assert.Equal(-410, GameHarness.Get<Vector2>(ui, "_position").X);
                Assert.False(GameHarness.Get<bool>(ui, "_ismoving"));
            });
        }

        [Fact]
        public void SettingsAndProgressSavedOnExitComeBackInTheNextGame()
        {
            GameHarness.Run(h =>
            {
                h.Step(3);
                Configuration.Current.IsMusicMuted = true;
                Configuration.Current.SoundEffectsOn = false;
                Configuration.Current.IsLeftieModeSelected = true;
                Playerdata.Current.PassLevel(0, 3);
                Playerdata.Current.PassLevel(2, 1);
                // Back on the main menu exits the game, which saves.
                h.Back();
            });
            GameHarness.Run(h =>
            {
                h.Step(3);
                Assert.True(Configuration.Current.IsMusicMuted);
                Assert.False(Configuration.Current.SoundEffectsOn);
                Assert.True(Configuration.Current.IsLeftieModeSelected);
                // PassLevel(0, 3) and PassLevel(2, 1) give stars 3 and 1 at those level ids, with
                // 0 for the unpassed level 1 between them.
                Assert.Equal(new[] { 0, 2 }, Playerdata.Current.PassedLevelIds);
                Assert.Equal(new[] { 1, 2, 4 }, Playerdata.Current.ActiveLevelIds);
                Assert.Equal(new[] { 3, 0, 1 }, Playerdata.Current.Stars);
                Assert.Equal(2, Playerdata.Current.CurrentLevelId);
                // The loaded mute holds back the menu music from the first frame.
                Assert.NotEqual(SoundState.Playing, Music().State);
            }, keepSavedData: true);
        }

        [Fact]
        public void ClearDataWipesProgressAndRebuildsTheMapOnlyWhenConfirmed()
        {
            GameHarness.Run(h =>
            {
                // Progress changes before the first frame and BuildMenu runs after the panel
                // opens, so the map's items reflect level 0 passed: levels 0 to 2 open.
                Playerdata.Current.PassLevel(0, 3);
                ShowPanel(h);
                FlouGame.Menu.BuildMenu();
                var input = Console.In;
                try
                {
                    // The confirmation reads a line of console input: n declines and leaves map
                    // and progress as they were, y accepts.
                    Console.SetIn(new StringReader("n\n"));
                    h.Tap(150, 338);
                    Assert.Equal(new[] { 0, 1, 2 }, OpenLevels());
                    Assert.Equal(new[] { 0 }, Playerdata.Current.PassedLevelIds);

                    Console.SetIn(new StringReader("y\n"));
                    h.Tap(150, 338);
                }
                finally
                {
                    Console.SetIn(input);
                }
                Assert.Empty(Playerdata.Current.PassedLevelIds);
                Assert.Empty(Playerdata.Current.ActiveLevelIds);
                Assert.Empty(Playerdata.Current.Stars);
                // Only level 0 stays open, so the map was rebuilt from the emptied progress.
                Assert.Equal(new[] { 0 }, OpenLevels());
            });
        }

        [Fact]
        public void MusicFollowsMuteAndModeAndEffectsFollowTheirSetting()
        {
            GameHarness.Run(h =>
            {
                ShowPanel(h);
                Assert.Equal(SoundState.Playing, Music().State);
                var effect = h.Game.Content.Load<SoundEffect>("effects\\trap-door-1");
                // PlayEffect reports whether it played, which follows SoundEffectsOn.
                Assert.True(SoundController.Current.PlayEffect(effect));

                h.Tap(150, 170);
                h.Tap(150, 228);
                // Muting stops the running track within the tap's frames.
                Assert.Equal(SoundState.Stopped, Music().State);
                Assert.False(SoundController.Current.PlayEffect(effect));

                // A mode started while muted brings its own track but keeps it silent.
                h.Tap(40, 40);
                h.Step(14);
                h.Tap(700, 100);
                h.Step(20);
                // SoundController now holds the asteroid round's own track even though nothing
                // plays.
                Assert.Same(GameHarness.Get<SoundEffect>(FlouGame.asteroidGame, "_backgroundMusic"), GameHarness.Get<SoundEffect>(SoundController.Current, "_music"));
                Assert.NotEqual(SoundState.Playing, Music().State);
                // Unmuting through Configuration takes effect without a frame being stepped.
                Configuration.Current.IsMusicMuted = false;
                Assert.Equal(SoundState.Playing, Music().State);
            });
        }

        private static ConfigurationUI ShowPanel(GameHarness h)
        {
            h.Step(3);
            var ui = GameHarness.Get<ConfigurationUI>(GameHarness.Get<StartMenu>(h.Game, "_mainMenu"), "_configurationUi");
            h.Tap(40, 40);
            // Right after the tap the panel is visible but still left of zero; fourteen more
            // frames finish the slide to x = 0.
            Assert.True(ui.IsVisible && GameHarness.Get<Vector2>(ui, "_position").X < 0);
            h.Step(14);
            Assert.Equal(0, GameHarness.Get<Vector2>(ui, "_position").X);
            return ui;
        }

        private static SoundEffectInstance Music()
        {
            return GameHarness.Get<SoundEffectInstance>(SoundController.Current, "_musicInstance");
        }

        private static IEnumerable<int> OpenLevels()
        {
            // Open levels are the map's items that are not disabled, as level ids in item order.
            return GameHarness.Get<List<MenuItem>>(FlouGame.Menu, "_menuItems").Where(i => !i.IsDisabled).Select(i => i.LevelId);
        }

        /// <summary>
        /// Whether the panel, drawn on its own, shows the named button's art at the point.
        /// </summary>
        private static bool Shows(GameHarness h, ConfigurationUI ui, string texture, int x, int y)
        {
            var device = h.Game.GraphicsDevice;
            var drawn = new Color[1];
            var art = new Color[1];
            // The panel is drawn alone into its own target so no other part's drawing reaches the
            // sampled pixel.
            using (var target = new RenderTarget2D(device, 800, 480))
            using (var batch = new SpriteBatch(device))
            {
                device.SetRenderTarget(target);
                batch.Begin();
                ui.Draw(batch, new GameTime());
                batch.End();
                device.SetRenderTarget(null);
                // The one rendered pixel at (x, y) is compared with the texture's top-left texel;
                // equal colours are taken as that art being drawn there untinted.
                target.GetData(0, new Rectangle(x, y, 1, 1), drawn, 0, 1);
            }
            GameHarness.Get<Texture2D>(ui, texture).GetData(0, new Rectangle(0, 0, 1, 1), art, 0, 1);
            return drawn[0] == art[0];
        }
    }
}
