/*
 * Draws lines and rectangle outlines with SpriteBatch by rotating and stretching a texture between
 * two points.
 */
namespace Flou
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    
    public static class PrimitiveHelper
    {
        public static void DrawRectangle(SpriteBatch spriteBatch, Rectangle re, Texture2D linetexture)
        {
            // Edges are drawn top, right, left, bottom; the side edges both run top to bottom.
            DrawLine(spriteBatch, new Vector2(re.X, re.Y), new Vector2(re.X + re.Width, re.Y), linetexture);
            DrawLine(spriteBatch, new Vector2(re.X + re.Width, re.Y), new Vector2(re.X + re.Width, re.Y + re.Height), linetexture);
            DrawLine(spriteBatch, new Vector2(re.X, re.Y), new Vector2(re.X, re.Y + re.Height), linetexture);
            DrawLine(spriteBatch, new Vector2(re.X, re.Y + re.Height), new Vector2(re.X + re.Width, re.Y + re.Height), linetexture);
        }

        public static void DrawLine(SpriteBatch spriteBatch, Vector2 start, Vector2 end, Texture2D texture)
        {
            DrawLine(spriteBatch, start, end, texture, Color.White);
        }

        public static void DrawLine(SpriteBatch spriteBatch, Vector2 start, Vector2 end, Texture2D texture, Color color)
        {
            float angle = (float)Math.Atan2(end.Y - start.Y, end.X - start.X);
            float length = Vector2.Distance(start, end);
            // The origin on the texture's left edge makes the rotation pivot on start. For a 1 px
            // tall texture, the integer Height / 2 is 0, so the thickness falls on one side of the
            // path.
            spriteBatch.Draw(texture, start, null, color, angle, new Vector2(0, texture.Height / 2), new Vector2(length / texture.Width, 2), SpriteEffects.None, 0);
        }


    }
}
