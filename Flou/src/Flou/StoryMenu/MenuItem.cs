namespace Flou.StoryMenu
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using Common.Animation;

    /// <summary>
    /// One level node of the story map, drawn centred on Position and scrolled by CameraPosition.
    /// </summary>
    public class MenuItem
    {
        // The "stars" texture is one row of four equal frames, left to right showing 0, 1, 2 and 3
        // earned stars (about 70 px wide each: Menu sparkles along 71 px from the strip's left).
        private const int StarFrames = 4;

        private Texture2D _texture;
        private Texture2D _starTexture;

        /// <summary>
        /// Earned stars, 0 to 3.
        /// </summary>
        public int stars;

        /// <summary>
        /// Centre of the stars relative to the node's centre.
        /// </summary>
        public Vector2 starOff;

        /// <summary>
        /// The stars texture showing the frame of the earned stars; made when starTex is set.
        /// </summary>
        public Animation starAnimation;

        public MenuItem(int levelId, Texture2D texture)
        {
            LevelId = levelId;
            _texture = texture;
            starOff = new Vector2(0f, texture.Height / 2f);
        }

        public int LevelId { get; private set; }
        public Vector2 Position { get; set; }
        public Vector2 CameraPosition { get; set; }
        public bool IsDisabled { get; set; }
        public bool IsActive { get; set; }
        public bool IsCompleted { get; set; }
        public bool IsSelected { get; set; }
        public bool IsFlouPresent { get; set; }

        public Texture2D starTex
        {
            get
            {
                return _starTexture;
            }
            set
            {
                _starTexture = value;
                starAnimation = new Animation(value, StarFrames);
                starAnimation.FrameWidth = value.Width / StarFrames;
                starAnimation.FrameHeight = value.Height;
                starAnimation.LoopOptions = LoopOptions.NoPlayBack;
                starAnimation.Origin = new Vector2(starAnimation.FrameWidth / 2f, starAnimation.FrameHeight / 2f);
            }
        }

        /// <summary>
        /// The node's area on the screen.
        /// </summary>
        public Rectangle Rectangle
        {
            get
            {
                var centre = Position + CameraPosition;
                return new Rectangle((int)(centre.X - _texture.Width / 2f), (int)(centre.Y - _texture.Height / 2f), _texture.Width, _texture.Height);
            }
        }

        public void Update(GameTime gameTime, Vector2? touch)
        {
            IsSelected = touch.HasValue && !IsDisabled && Rectangle.Contains(touch.Value);
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Draw(_texture, Rectangle, IsDisabled ? Color.Gray : Color.White);
            if (IsCompleted)
            {
                starAnimation.CurrentFrame = stars;
                starAnimation.Location = Position + CameraPosition + starOff;
                starAnimation.Draw(gameTime, spriteBatch);
            }
        }
    }
}
