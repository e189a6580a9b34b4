/*
 * Base class for runner obstacles. Every hook is a virtual no-op, and the defaults give zero
 * width, no kill, canKill true and isDead false, so subclasses override only what they need.
 * Location and rnd are public fields left for other code to set.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
namespace FlouRunner
{
    class Enemy
    {
        public Random rnd;
        public Vector2 Location;

        public Enemy()
        {
            Location = new Vector2();
        }


        public virtual int Width { get { return 0; } }
        public virtual void Initialize(GraphicsDevice graphicsDevice) { }

        public virtual void returned() { }

        public virtual void reset() { }

        public virtual void LoadContent(ContentManager Content) { }

        public virtual void update(GameTime gameTime, TouchCollection tc, List<GestureSample> samples) { }

        public virtual void draw(SpriteBatch spriteBatch, GameTime gameTime) { }

        public virtual bool checkKill(Flou flou) { return false; }

        public virtual bool canKill() { return true; }

        public virtual bool isDead() { return false; }
    }
}
