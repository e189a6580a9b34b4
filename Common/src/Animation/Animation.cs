namespace Common.Animation
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;


    /// <summary>
    /// A sprite sheet animation. The frames are either the rectangles of RectangleList or the
    /// cells of a grid of FrameWidth x FrameHeight, RowLength cells to a row.
    /// </summary>
    public class Animation
    {
        /// <summary>
        /// Top left corner of the frame on the screen, shifted by Origin.
        /// </summary>
        public Vector2 Location;

        int _frameCount;
        bool _playing;
        double _elapsed;
        int _step = 1;

        /// <summary>
        /// Constructor, the animation covers every frame, plays once and is stopped on the first one.
        /// </summary>
        /// <param name="texture">sprite sheet holding the frames</param>
        /// <param name="frameCount">number of frames</param>
        public Animation(Texture2D texture, int frameCount)
        {
            Texture = texture;
            FrameCount = frameCount;
            RowLength = frameCount;
            FrameTime = 40;
            TargetScale = 1f;
        }

        public Texture2D Texture { get; set; }

        /// <summary>
        /// Number of frames, setting it makes EndFrame the last of them.
        /// </summary>
        public int FrameCount
        {
            get { return _frameCount; }
            set
            {
                _frameCount = value;
                EndFrame = value - 1;
            }
        }

        public int FrameWidth { get; set; }

        public int FrameHeight { get; set; }

        /// <summary>
        /// Number of grid cells in a row of the sheet
        /// </summary>
        public int RowLength { get; set; }

        /// <summary>
        /// Milliseconds each frame is shown
        /// </summary>
        public int FrameTime { get; set; }

        public int StartFrame { get; set; }

        public int EndFrame { get; set; }

        public int CurrentFrame { get; set; }

        /// <summary>
        /// Source rectangles of the frames, used instead of the grid when set
        /// </summary>
        public Rectangle[] RectangleList { get; set; }

        public LoopOptions LoopOptions { get; set; }

        public Vector2 Origin { get; set; }

        public float Rotation { get; set; }

        /// <summary>
        /// Scale the frame is drawn with
        /// </summary>
        public float TargetScale { get; set; }

        /// <summary>
        /// Source rectangle of the current frame in the texture
        /// </summary>
        public Rectangle CurrentRectangle
        {
            get
            {
                if (RectangleList != null)
                    return RectangleList[CurrentFrame];
                return new Rectangle((CurrentFrame % RowLength) * FrameWidth, (CurrentFrame / RowLength) * FrameHeight,
                                     FrameWidth, FrameHeight);
            }
        }

        /// <summary>
        /// Where the current frame lands on the screen (rotation left out)
        /// </summary>
        public Rectangle CurrentScreenRectangle
        {
            get
            {
                Rectangle source = CurrentRectangle;
                return new Rectangle((int)(Location.X - Origin.X * TargetScale), (int)(Location.Y - Origin.Y * TargetScale),
                                     (int)(source.Width * TargetScale), (int)(source.Height * TargetScale));
            }
        }

        /// <summary>
        /// Frame height as drawn, FrameHeight times TargetScale
        /// </summary>
        public float ActualHeight
        {
            get { return FrameHeight * TargetScale; }
        }

        public void Play()
        {
            _playing = true;
        }

        /// <summary>
        /// Stops the animation on its current frame
        /// </summary>
        public void Stop()
        {
            _playing = false;
        }

        /// <summary>
        /// Moves on one frame for every FrameTime passed while playing. A play-once animation
        /// stops on EndFrame, a looping one goes on from StartFrame, a ping-pong one turns at both
        /// ends and a NoPlayBack one never moves.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (!_playing || LoopOptions == LoopOptions.NoPlayBack)
                return;

            _elapsed += gameTime.ElapsedGameTime.TotalMilliseconds;
            while (_playing && _elapsed >= FrameTime)
            {
                _elapsed -= FrameTime;
                NextFrame();
            }
        }

        private void NextFrame()
        {
            if (LoopOptions == LoopOptions.ForwardAndBackward)
            {
                if ((_step > 0 && CurrentFrame >= EndFrame) || (_step < 0 && CurrentFrame <= StartFrame))
                    _step = -_step;
                CurrentFrame += _step;
            }
            else if (CurrentFrame < EndFrame)
            {
                CurrentFrame++;
            }
            else if (LoopOptions == LoopOptions.LoopInfinite)
            {
                CurrentFrame = StartFrame;
            }

            if (LoopOptions == LoopOptions.LoopOnce && CurrentFrame >= EndFrame)
                _playing = false;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Draw(gameTime, spriteBatch, Color.White);
        }

        /// <summary>
        /// Draws the current frame at Location with Origin, Rotation and TargetScale
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Color color)
        {
            spriteBatch.Draw(Texture, Location, CurrentRectangle, color, Rotation, Origin, TargetScale,
                             SpriteEffects.None, 0);
        }
    }
}
