using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Flou.Storymode;

namespace Flou.AsteroidDefence
{
    /// <summary>
    /// A rock (or a collectable) flying at the ship. Position is its top-left corner, Speed is
    /// added once per update, and Health is the laser time in milliseconds it takes to destroy it.
    /// </summary>
    public class Asteroid
    {
        private const int StartHealth = 300;

        private Texture2D _texture;
        private int _health;
        private int _fullHealth;

        public Vector2 Position { get; set; }
        public Vector2 Speed { get; set; }
        public float Scale { get; set; }

        /// <summary>
        /// The highest health it has been given (AsteroidGame raises it for a big asteroid) is its
        /// full health, which Reset restores.
        /// </summary>
        public int Health
        {
            get { return _health; }
            set
            {
                _health = value;
                if (value > _fullHealth) _fullHealth = value;
            }
        }

        public bool IsCollectableItem { get; private set; }
        public Collectable CollectableItem { get; private set; }

        /// <summary>
        /// The hit box: the texture's area at Position, grown by Scale.
        /// </summary>
        public Rectangle Rectangle
        {
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, (int)(_texture.Width * Scale), (int)(_texture.Height * Scale));
            }
        }

        public Asteroid(Vector2 position, Vector2 speed, List<Texture2D> textures)
        {
            Position = position;
            Speed = speed;
            Scale = 1f;
            Health = StartHealth;
            // Picked from the start position, not at random, so a seeded level gets the same
            // textures (and so the same hit boxes) every time.
            _texture = textures[(int)Math.Abs(position.X + position.Y) % textures.Count];
        }

        public void SetAsCollectableItem(Collectable collectable)
        {
            CollectableItem = collectable;
            IsCollectableItem = true;
        }

        public void Reset(Vector2 position, Vector2 speed)
        {
            Position = position;
            Speed = speed;
            Health = _fullHealth;
        }

        public void Update(GameTime gameTime)
        {
            Position += Speed;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(_texture, Position, null, Color.White, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);
        }
    }
}
