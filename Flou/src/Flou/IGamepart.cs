/*
 * Declares the screens the game moves between, the playable modes, and the contract each mode
 * implements. A mode receives its game, content and graphics through properties and is set up by a
 * random seed and an optional level. Its lifecycle calls are LoadContent, Begin, Update, Draw, End
 * and Restart. Finished, TotalScore and Collectables report how the run went.
 */
namespace Flou
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Phone.Tasks;
    using Flou.Storymode;
    using Microsoft.Xna.Framework.Input.Touch;

    public enum GameStage { ElsanixSplash, FlouSplash, MainMenu, StoryMenu, Asteroid, Runner, Thirdmode }
    /// <summary>
    /// Highscore casts these values to indexes 0 to 2, so this order must stay in step with its
    /// arrays.
    /// </summary>
    public enum GameType { Runner, Asteroid, Build };

    public interface IGamepart
    {
        GameType GameType { get; set; }
        FlouGame Game { get; set; }
        ContentManager Content { get; set; }
        GraphicsDeviceManager Graphics { get; set; }

        int RandomSeed { get; set; }
        int? Level { get; set; }

        bool Finished { get; set; }
        int TotalScore { get; set; }
        IList<Collectable> Collectables { get; set; }
        bool Paused { get; set; }

        void LoadContent();

        bool ShowReset { get; set; }

        bool ShowPointScreen { get; set; }

        bool HandlesBackButton { get; set; }

        bool Tutorial { get; set; }


        void Begin(GameTime gameTime);
        void End(GameTime gameTime);
        void Update(GameTime gameTime);
        void Draw(SpriteBatch spriteBatch, GameTime gameTime);
        void Restart();
    }
}
