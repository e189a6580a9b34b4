/*
 * Shows a gas bottle with a needle gauge and a gently swaying Flou sprite. LoadContent must run
 * first to load the textures and place them. Begin sets the fail count to 100 and locks it, and
 * each Update drains it by 2 until it drops below zero; at that point the lock lifts and the count
 * rests at 0. Update also eases the needle toward the angle for the current count and adds a small
 * wobble, and Draw renders background, Flou and needle in that order.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;

namespace Flou.Buildgame
{
    public class GasBottle
    {
        Texture2D bg;
        Texture2D meter;
        Texture2D flou;

        Vector2 bgPos;
        Vector2 meterPos;
        Vector2 meterOrigo;
        float meterRot;

        public Vector2 flouPos;
        Vector2 flouOrig;
        float flouRot = 0;

        float _failCount=0;

        /// <summary>
        /// While Begin's countdown runs, outside writes are ignored, so the drain from 100 cannot
        /// be disturbed.
        /// </summary>
        public float failCount { get { return _failCount; } set { if (!beginning)_failCount = value; } }

        public bool beginning = false;
        
        public GasBottle()
        {
        }

        public void Reset()
        {

        }


        public void End()
        {

        }

        public void Begin()
        {
            beginning = true;
            _failCount = 100;
            // Needle angle is 3π/4 minus min(failCount,100)/100 × 1.3π: a count of 0 gives about
            // 2.36 rad and 100 gives about −1.73 rad. It is set directly here, so the needle jumps
            // to the full mark.
            meterRot = (float)((Math.PI *  3 / 4) -  (Math.Min(100,failCount) / 100) * Math.PI *1.3);
            flouPos = new Vector2(167, 240);
        }

        public void LoadContent(ContentManager Content)
        {
            bg = Content.Load<Texture2D>("build\\gasbottle");
            meter = Content.Load<Texture2D>("build\\gasbottle-needle");
            flou = Content.Load<Texture2D>("build\\flou-builder");
            bgPos = new Vector2(24, 137);
            meterOrigo = new Vector2(8, 25);
            meterPos = new Vector2(88, 192);
            // 3π/4 is the needle angle for a fail count of 0.
            meterRot = (float)(Math.PI * 3 / 4);
            flouPos = new Vector2(167, 240);
            flouOrig = new Vector2(flou.Width / 2, flou.Height / 2);
        }

        public void Update(GameTime gametime)
        {
            // From 100 at 2 per update the count reaches 0 after 50 updates; the 51st gives −2,
            // which ends the countdown below.
            if (beginning) _failCount -= 2;
            if (failCount < 0)
            {
                beginning = false;
                _failCount = 0;
            }

            // Each update closes one fifth of the remaining gap to the target angle, plus a ±0.005
            // rad jitter at 17 rad/s.
            meterRot += (float)((Math.PI * 3 / 4) - (Math.Min(100, failCount) / 100) * Math.PI * 1.3 - meterRot) / 5 + (float)(Math.Sin(gametime.TotalGameTime.TotalSeconds * 17) * 0.005);
            flouRot = (float)(Math.Sin(gametime.TotalGameTime.TotalSeconds) * 0.03);
            // Bobs 1 pixel around y 240, twice as fast as the ±0.03 rad sway above.
            flouPos.Y = 240 + (float)(Math.Sin(gametime.TotalGameTime.TotalSeconds * 2) * 1);
        }

        public void Draw(GameTime gametime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(bg, bgPos, Microsoft.Xna.Framework.Color.White);
            // Drawing at flouPos + flouOrig with origin flouOrig rotates the sprite about its
            // centre, while flouPos stays its unrotated top-left corner.
            spriteBatch.Draw(flou, flouPos + flouOrig, null, Microsoft.Xna.Framework.Color.White, flouRot, flouOrig, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(meter, meterPos, null, Microsoft.Xna.Framework.Color.White, meterRot, meterOrigo, 1, SpriteEffects.None, 0);

        }
    }
}
