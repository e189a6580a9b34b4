/*
 * An animated player character with three sprite sheets (walk, smile, die) and a separate shadow
 * image. LoadContent must run first because it creates the Animation that every other method uses.
 * Callers drive the character by setting position, currentState and MoveFlou. Each update bobs the
 * sprite vertically from position, scales the shadow to match, and switches the sheet once when
 * the state becomes DIE or SMILE. reset returns to the walk sheet, and draw adds the shadow only
 * outside DIE and SMILE.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Common.Animation;

namespace FlouRunner
{
    public class Flou
    {
        /// <summary>
        /// JUMP has no branch of its own: update treats it like WALK, and draw still shows the
        /// shadow for it.
        /// </summary>
        public enum STATES { JUMP, WALK, SMILE, DIE };
        /// <summary>
        /// Null until LoadContent creates it.
        /// </summary>
        public Animation flou;
        private Texture2D flouSmile;
        private Texture2D flouWalk;
        private Texture2D dieText;
        private Texture2D shadowTexture;
        /// <summary>
        /// Set in full only by reset; MoveFlou changes only X. Before the first reset it is the
        /// zero vector.
        /// </summary>
        public Vector2 flouShadowPosition;
        private STATES _state;
        private Vector2 _shadowOrigin;
        private float _speed;
        public float speed { get { return _speed; } set { _speed = value; } }
        /// <summary>
        /// Phase input for the vertical bob in update. A change of 100 units moves the sine by one
        /// radian.
        /// </summary>
        private float _position;
        public float position { get { return _position; } set { _position = value; } }

        /// <summary>
        /// Ten die frames of 282×258 spaced 284 apart: seven on the top row, then three on a row
        /// starting at y 260.
        /// </summary>
        private Rectangle[] dieRects = new Rectangle[]{
			new Rectangle(0, 0, 282, 258),
			new Rectangle(284, 0, 282, 258),
            new Rectangle(568, 0, 282, 258),
            new Rectangle(852, 0, 282, 258),
            new Rectangle(1136, 0, 282, 258),
            new Rectangle(1420, 0, 282, 258),
            new Rectangle(1704, 0, 282, 258),
            new Rectangle(0, 260, 282, 258),
            new Rectangle(284, 260, 282, 258),
            new Rectangle(568, 260, 282, 258)
        };

        /// <summary>
        /// Fifteen walk frames of 146×265 spaced 148 apart: thirteen on the first row, then two on
        /// a row at y 267.
        /// </summary>
        private Rectangle[] walkRects = new Rectangle[]{
            new Rectangle( 0, 0, 146, 265 ), 
            new Rectangle( 148, 0, 146, 265 ), 
            new Rectangle( 296, 0, 146, 265 ), 
            new Rectangle( 444, 0, 146, 265 ), 
            new Rectangle( 592, 0, 146, 265 ), 
            new Rectangle( 740, 0, 146, 265 ), 
            new Rectangle( 888, 0, 146, 265 ), 
            new Rectangle( 1036, 0, 146, 265 ), 
            new Rectangle( 1184, 0, 146, 265 ), 
            new Rectangle( 1332, 0, 146, 265 ), 
            new Rectangle( 1480, 0, 146, 265 ), 
            new Rectangle( 1628, 0, 146, 265 ), 
            new Rectangle( 1776, 0, 146, 265 ),

            new Rectangle( 0, 267, 146, 265 ), 
            new Rectangle( 148, 267, 146, 265 )
        };

        /// <summary>
        /// Sixty-five smile frames of 150×269 spaced 152 apart, thirteen per row, with rows
        /// starting at y 0, 269, 538, 807 and 1077.
        /// </summary>
        private Rectangle[] smileRects = new Rectangle[]{
			new Rectangle(0, 0, 150, 269),
            new Rectangle(152, 0, 150, 269),
            new Rectangle(304, 0, 150, 269),
            new Rectangle(456, 0, 150, 269),
            new Rectangle(608, 0, 150, 269),
            new Rectangle(760, 0, 150, 269),
            new Rectangle(912, 0, 150, 269),
            new Rectangle(1064, 0, 150, 269),
            new Rectangle(1216, 0, 150, 269),
            new Rectangle(1368, 0, 150, 269),
            new Rectangle(1520, 0, 150, 269),
            new Rectangle(1672, 0, 150, 269),
            new Rectangle(1824, 0, 150, 269),

            new Rectangle(0, 269, 150, 269),
            new Rectangle(152, 269, 150, 269),
            new Rectangle(304, 269, 150, 269),
            new Rectangle(456, 269, 150, 269),
            new Rectangle(608, 269, 150, 269),
            new Rectangle(760, 269, 150, 269),
            new Rectangle(912, 269, 150, 269),
            new Rectangle(1064, 269, 150, 269),
            new Rectangle(1216, 269, 150, 269),
            new Rectangle(1368, 269, 150, 269),
            new Rectangle(1520, 269, 150, 269),
            new Rectangle(1672, 269, 150, 269),
            new Rectangle(1824, 269, 150, 269),

            new Rectangle(0, 538, 150, 269),
            new Rectangle(152, 538, 150, 269),
            new Rectangle(304, 538, 150, 269),
            new Rectangle(456, 538, 150, 269),
            new Rectangle(608, 538, 150, 269),
            new Rectangle(760, 538, 150, 269),
            new Rectangle(912, 538, 150, 269),
            new Rectangle(1064, 538, 150, 269),
            new Rectangle(1216, 538, 150, 269),
            new Rectangle(1368, 538, 150, 269),
            new Rectangle(1520, 538, 150, 269),
            new Rectangle(1672, 538, 150, 269),
            new Rectangle(1824, 538, 150, 269),

            new Rectangle(0, 807, 150, 269),
            new Rectangle(152, 807, 150, 269),
            new Rectangle(304, 807, 150, 269),
            new Rectangle(456, 807, 150, 269),
            new Rectangle(608, 807, 150, 269),
            new Rectangle(760, 807, 150, 269),
            new Rectangle(912, 807, 150, 269),
            new Rectangle(1064, 807, 150, 269),
            new Rectangle(1216, 807, 150, 269),
            new Rectangle(1368, 807, 150, 269),
            new Rectangle(1520, 807, 150, 269),
            new Rectangle(1672, 807, 150, 269),
            new Rectangle(1824, 807, 150, 269),

            new Rectangle(0, 1077, 150, 269),
            new Rectangle(152, 1077, 150, 269),
            new Rectangle(304, 1077, 150, 269),
            new Rectangle(456, 1077, 150, 269),
            new Rectangle(608, 1077, 150, 269),
            new Rectangle(760, 1077, 150, 269),
            new Rectangle(912, 1077, 150, 269),
            new Rectangle(1064, 1077, 150, 269),
            new Rectangle(1216, 1077, 150, 269),
            new Rectangle(1368, 1077, 150, 269),
            new Rectangle(1520, 1077, 150, 269),
            new Rectangle(1672, 1077, 150, 269),
            new Rectangle(1824, 1077, 150, 269),
        };

        SoundEffect failSE;

        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.
        /// </summary>
        public void Initialize(GraphicsDevice graphicsDevice)
        {
            speed = 1f;
        }

        public STATES currentState { get { return _state; } set { _state = value; } }

        /// <summary>
        /// Allows the game component to load all of its content.
        /// </summary>
        public void LoadContent(ContentManager Content)
        {
            flouSmile = Content.Load<Texture2D>("flou-smile");
            flouWalk = Content.Load<Texture2D>("flou-walk");
            dieText = Content.Load<Texture2D>("flou-dies");
            shadowTexture = Content.Load<Texture2D>("flou-shadow");

            // Starting in WALK with the walk texture means update makes no sheet switch until the
            // state changes.
            _state = STATES.WALK;

            // The frame count comes from walkRects, here 15.
            flou = new Animation(flouWalk, walkRects.Length);
            flou.FrameHeight = 250;
            flou.FrameWidth = 140;
            // update overwrites Y every frame, so this Y holds only until the first update.
            flou.Location = new Vector2(50, 170f);
            flou.LoopOptions = LoopOptions.LoopInfinite;
            flou.FrameTime = 30;
            flou.RowLength = 8;
            flou.TargetScale = 1f;
            flou.RectangleList = walkRects;
            // Centre of the shadow texture, using integer division: a 101×41 image gives (50, 20).
            // Scaling and placement in draw pivot on this point.
            _shadowOrigin = new Vector2(shadowTexture.Width / 2, shadowTexture.Height / 2);
        }

        /// <summary>
        /// Recomputed on every update from the bob height.
        /// </summary>
        public float shadowScale = 1f;

        /// <summary>
        /// Restores the walk sheet, restarts it at frame 0 and plays it. Callers use this to bring
        /// the character back after DIE or SMILE.
        /// </summary>
        public void reset()
        {
            flou.FrameHeight = 250;
            flou.FrameWidth = 140;
            flou.Location = new Vector2(45f, 155f);
            // Shadow centre X is 90 plus half the shadow width; Y is the 170 baseline plus the
            // animation's ActualHeight.
            flouShadowPosition = new Vector2(90 + _shadowOrigin.X, 170f + flou.ActualHeight);
            flou.LoopOptions = LoopOptions.LoopInfinite;
            flou.FrameTime = 30;
            flou.RowLength = 8;
            flou.TargetScale = 1f;
            flou.RectangleList = walkRects;

            // Setting the walk texture back lets a later DIE or SMILE pass the texture check in
            // update and switch sheets again.
            flou.Texture = flouWalk;
            flou.CurrentFrame = 0;
            flou.FrameCount = walkRects.Length;
            _state = STATES.WALK;

            flou.Play();
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public void update(GameTime gameTime)
        {
            // The sprite oscillates between Y 165 and 175. For example, position 157 gives
            // sin(1.57) ≈ 1, so Y ≈ 175.
            flou.Location.Y = (float)Math.Sin(position / 100f) * 5 + 170f;
            // Maps the bob to a scale of 0.875–1.125: Y 175 gives 1.125, Y 170 gives 1, and Y 165
            // gives 0.875.
            shadowScale = (flou.Location.Y - 170f) / 40f + 1f;

            // The texture check makes each switch happen once. Without it, CurrentFrame would
            // return to 0 on every update and the sheet would never advance.
            if (_state == STATES.DIE && flou.Texture != dieText)
            {
                flou.Texture = dieText;
                // Dying plays at 180 per frame, six times slower than walk and smile, and runs its
                // ten frames once.
                flou.FrameTime = 180;
                flou.StartFrame = 0;
                flou.EndFrame = dieRects.Length - 1;
                flou.FrameCount = dieRects.Length;
                flou.LoopOptions = LoopOptions.LoopOnce;
                flou.RectangleList = dieRects;
                flou.CurrentFrame = 0;
            }
            else if (_state == STATES.SMILE && flou.Texture != flouSmile)
            {
                // The smile plays its 65 frames in a loop at the same rate as walking.
                flou.Texture = flouSmile;
                flou.FrameTime = 30;
                flou.StartFrame = 0;
                flou.EndFrame = smileRects.Length - 1;
                flou.FrameCount = smileRects.Length;
                flou.LoopOptions = LoopOptions.LoopInfinite;
                flou.RectangleList = smileRects;
                flou.CurrentFrame = 0;
            }
            // The animation advances after any switch, so a new sheet takes effect in the same
            // update.
            flou.Update(gameTime);
        }

        public void draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            flou.Draw(gameTime, spriteBatch);
            // The shadow is hidden during DIE and SMILE; WALK and JUMP keep it.
            if (currentState != STATES.DIE && currentState != STATES.SMILE)
            {
                // Because the origin is the texture centre, flouShadowPosition marks the shadow's
                // centre and shadowScale grows or shrinks it around that point.
                spriteBatch.Draw(shadowTexture, flouShadowPosition, null, Color.White, 0, _shadowOrigin, shadowScale, SpriteEffects.None, 0);
            }
        }

        public void MoveFlou(float newposx)
        {
            // Only X changes; the sprite's Y still comes from the bob in update.
            flou.Location.X = newposx;
            // The shadow follows 75 pixels to the right of the sprite's X: newposx 45 gives a
            // shadow centre at 120.
            flouShadowPosition.X = newposx + 75;
        }
    }
}
