/*
 * A collectable that the player drags by touch onto Flou. Update grabs the item when a touch is
 * pressed inside its rectangle and makes it follow that touch. On release it marks the item hit if
 * the item's centre lies inside Flou's screen rectangle. An item that is neither held nor hit
 * drifts back toward origPosition, which the caller scrolls.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

namespace FlouRunner
{
    public class BonusItem
    {
        public Vector2 origPosition;
        public Vector2 Position;
        private int _drag = -1;
        private Texture2D _texture;
        private Rectangle _rect;

        public bool hit = false;

        /// <summary>
        /// Rebuilds the hit rectangle centred on Position, so Position must be set before the
        /// texture.
        /// </summary>
        public Texture2D Texture { get { return _texture; } set { _texture = value; _rect = new Rectangle((int)Position.X - Texture.Width / 2, (int)Position.Y - Texture.Height / 2, Texture.Width, Texture.Height); } }

        public void Update(GameTime gameTime, TouchCollection col, Flou flou)
        {

            for (int i = 0; i < col.Count; i++)
            {
                TouchLocation t = col[i];
                if (t.State == TouchLocationState.Pressed)
                {
                    if (_rect.Contains((int)t.Position.X, (int)t.Position.Y))
                    {
                        // Stores the index within this frame's touch collection, not the touch id.
                        _drag = i;
                    }
                }
                if (t.State == TouchLocationState.Released && _drag == i)
                {
                    _drag = -1;
                    if(flou.flou.CurrentScreenRectangle.Contains((int)Position.X, (int)Position.Y)){
                        hit = true;
                    }
                    else
                    {
                        hit = false;
                    }
                }
                else
                    if (_drag == i)
                    {
                        // This also runs in the press frame, so the item's centre snaps to the
                        // finger at once.
                        Position = t.Position;
                    }
            }
            if (_drag == -1 && !hit)
            {
                // Closes one twentieth of the gap each update: a 200 pixel gap shrinks to 190.
                Position += (origPosition - Position)/20;
            }
            // Re-centres the rectangle so the next press test uses the current position.
            _rect.X = (int)Position.X - _rect.Width/2;
            _rect.Y = (int)Position.Y - _rect.Height / 2;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(Texture, Position-new Vector2(_rect.Width/2,_rect.Height/2), Color.White);
        }
    }
}
