/*
 * An enemy drawn as the single "electric" texture at its Location, which LoadContent pins to Y 20.
 * Width is taken from that texture, so LoadContent must run before Width is read. update is empty,
 * so the pole moves only when other code changes Location.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace FlouRunner
{
    class ElectricPole : Enemy
    {
        private Texture2D poleTex;

        public ElectricPole()
            : base()
        {

        }

        public override int Width
        {
            get
            {
                return poleTex.Width;
            }
        }

        public override void Initialize(GraphicsDevice graphicsDevice)
        {
            base.Initialize(graphicsDevice);
        }

        public override void LoadContent(ContentManager Content)
        {
            // Width depends on this texture, so reading Width earlier fails.
            poleTex = Content.Load<Texture2D>("electric");

            Location.Y = 20;
        }

        public override void update(GameTime gameTime, TouchCollection tc, List<GestureSample> samples)
        {

        }

        public override void draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Draw(poleTex, Location, Color.White);
        }
    }
}
