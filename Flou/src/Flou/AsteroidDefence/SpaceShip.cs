using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Flou.AsteroidDefence
{
    /// <summary>
    /// The ship the asteroids fly at. Position is the top-left corner of its frame. The texture
    /// holds six frames side by side, one for each health from 0 (left) to 5 (right); each frame
    /// is Texture.Width / 6 wide and the texture's full height.
    /// </summary>
    public class SpaceShip
    {
        private const int MaxHealth = 5;
        private const int Frames = MaxHealth + 1;

        private Texture2D _texture;
        private Vector2 _startPosition;
        private int _frameWidth;
        private float _rotation;
        private float _outSpeed;

        public Vector2 Position { get; private set; }
        public int Health { get; set; }
        public bool MovedOut { get; private set; }

        public Rectangle Rectangle
        {
            get { return new Rectangle((int)Position.X, (int)Position.Y, _frameWidth, _texture.Height); }
        }

        public SpaceShip(Texture2D texture, Vector2 position)
        {
            _texture = texture;
            _startPosition = position;
            _frameWidth = texture.Width / Frames;
            Reset();
        }

        public void Reset()
        {
            Health = MaxHealth;
            Position = _startPosition;
            MovedOut = false;
            _rotation = 0;
            _outSpeed = 0;
        }

        public void TakeDamage(GameTime gameTime)
        {
            if (Health > 0) Health--;
        }

        /// <summary>
        /// One step of the exit: called every update once the level is over, it spins the ship
        /// and flies it, faster each step, up and off the right edge of the 800x480 screen.
        /// </summary>
        public void HeitaVoltti()
        {
            _rotation += 0.3f;
            _outSpeed += 0.4f;
            Position += new Vector2(_outSpeed, -_outSpeed / 2);
            // A size past the edge leaves room for the spinning frame's corners.
            int size = Math.Max(_frameWidth, _texture.Height);
            MovedOut = Position.X > 800 + size || Position.Y < -2 * size;
        }

        public void Update(GameTime gameTime)
        {
            // The ship holds still while it plays; the exit is stepped by HeitaVoltti, which also
            // runs after a survival game ends, when AsteroidGame no longer calls Update.
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            var source = new Rectangle(Health * _frameWidth, 0, _frameWidth, _texture.Height);
            var origin = new Vector2(_frameWidth / 2f, _texture.Height / 2f);
            spriteBatch.Draw(_texture, Position + origin, source, Color.White, _rotation, origin, 1f, SpriteEffects.None, 0f);
        }
    }
}
