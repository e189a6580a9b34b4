/*
 * Runs the game for three frames and checks, through private fields, that the main menu is the
 * current part, the stage is MainMenu and its animation field is set.
 */
using Flou.MainMenu;
using Xunit;

namespace Flou.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstFramesShowTheMainMenuWithItsContent()
        {
            GameHarness.Run(h =>
            {
                h.Step(3);
                var part = GameHarness.Get<IGamepart>(h.Game, "_currentGamepart");
                Assert.IsType<StartMenu>(part);
                Assert.Equal(GameStage.MainMenu, GameHarness.Get<GameStage>(h.Game, "_currentStage"));
                Assert.NotNull(GameHarness.Get<object>(part, "_flouAnim"));
            });
        }
    }
}
