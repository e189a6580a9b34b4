/*
 * Animates a drawing board that hangs from a two-segment arm, swings open into place, and then
 * shows one outline shape on its surface. Begin starts the unfold, and each Update moves
 * unfoldProgress toward 1 and derives every rotation and position from it. Arm2 is chained to the
 * tip of arm1, and the screen is chained to the tip of arm2. Callers set currentShape and
 * failTimer directly, and Draw reads them. LoadContent must run before Update or Draw.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Flou.Buildgame
{
    class DrawScreen
    {
        Texture2D arm1;
        Texture2D arm2;
        Texture2D screen;

        Vector2 arm1Origo;
        Vector2 arm2Origo;
        Vector2 screenOrigo;

        Vector2 arm1Pos;
        Vector2 arm2Pos;
        Vector2 screenPos;

        Vector2 arm2OPos;
        Vector2 screenOPos;

        Texture2D shape1, shape2, shape3, shape4, shape5, shape6, shape7;
        public Vector2 shapeOrigin;
        public Vector2 shapePosition;

        List<Texture2D> shapes;
        /// <summary>
        /// This is a 1-based index into shapes, so it must be 1 to 7 when set. When it is null,
        /// Draw shows no shape.
        /// </summary>
        public int? currentShape = null;

        /// <summary>
        /// Unfold progress, where 0 is fully folded and 1 is fully open. Update derives every
        /// rotation from this value.
        /// </summary>
        public float unfoldProgress = 0f;

        bool starting = false;

        float arm1Rot = 0f;
        float arm2Rot = 0f;
        float screenRot = 0f;


        /// <summary>
        /// Draw uses integer division by 10 to make the shape flash. Values 0-9 show white, 10-19
        /// red, 20-29 white again, and so on.
        /// </summary>
        public int failTimer = 0;

        public DrawScreen()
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
            starting = true;

            unfoldProgress = 0f;
            arm1Rot = -(float)Math.PI;
        }

        public void LoadContent(ContentManager Content)
        {
            shapes = new List<Texture2D>();
            // Load screen and arms
            arm1 = Content.Load<Texture2D>("build\\drawboard-1");
            arm2 = Content.Load<Texture2D>("build\\drawboard-2");
            screen = Content.Load<Texture2D>("build\\drawboard-3");

            // These are pivot points inside each texture and serve as the rotation origins in
            // Draw.
            arm1Origo = new Vector2(60, 18);
            arm2Origo = new Vector2(24, 27);
            screenOrigo = new Vector2(42, 22);

            // Only arm1Pos stays fixed. Update overwrites arm2Pos and screenPos on every call.
            arm1Pos = new Vector2(330, -90);
            arm2Pos = new Vector2(300, 40);
            screenPos = new Vector2(425, 70);

            arm2OPos = new Vector2(300, 40);
            screenOPos = new Vector2(425, 70);


            // Load shapes
            shape1 = Content.Load<Texture2D>("build\\shape1-ol");
            shape2 = Content.Load<Texture2D>("build\\shape2-ol");
            shape3 = Content.Load<Texture2D>("build\\shape3-ol");
            shape4 = Content.Load<Texture2D>("build\\shape4-ol");
            shape5 = Content.Load<Texture2D>("build\\shape5-ol");
            shape6 = Content.Load<Texture2D>("build\\shape6-ol");
            shape7 = Content.Load<Texture2D>("build\\shape7-ol");

            shapes.Add(shape1);
            shapes.Add(shape2);
            shapes.Add(shape3);
            shapes.Add(shape4);
            shapes.Add(shape5);
            shapes.Add(shape6);
            shapes.Add(shape7);


            // Initial shape position on drawing surface
            shapePosition = screenPos + new Vector2(193, 177) - screenOrigo;
        }

        public void Update(GameTime gametime)
        {
            if (currentShape.HasValue)
            {
                // Recomputed every frame, so a change of currentShape is centred on shapePosition
                // at once.
                shapeOrigin.X = shapes[currentShape.Value - 1].Width / 2;
                shapeOrigin.Y = (shapes[currentShape.Value - 1].Height) / 2;
            }

            if (starting)
            {
                // The unfold takes about 25 updates (25 × 0.04 = 1). Any float overshoot is
                // clamped to exactly 1, which ends the animation.
                unfoldProgress += 0.04f;
                if (unfoldProgress > 1)
                {
                    unfoldProgress = 1;
                    starting = false;
                }
            }


            // At 0 the arm sits a quarter turn back (-π/2), and at 1 it reaches 0. For example,
            // 0.5 gives -π/4.
            arm1Rot = (float)((1f - unfoldProgress) * -Math.PI / 2f);

            // Places arm2's pivot 125 px from arm1's pivot, at the arm angle plus 0.3 rad and 6 px
            // lower, so arm2 follows arm1's tip.
            arm2Pos.X = (float)(-Math.Sin(arm1Rot + 0.3)) * 125 + arm1Pos.X;
            arm2Pos.Y = (float)(Math.Cos(arm1Rot+0.3)) * 125 + arm1Pos.Y+6;

            arm2Rot = (float)((1f - unfoldProgress) * -Math.PI / 2f);

            // The screen's pivot sits 118 px from arm2's pivot, at arm2Rot plus 0.15 rad.
            screenPos.X = (float)(Math.Cos(arm2Rot + 0.15)) * 118 + arm2Pos.X;
            screenPos.Y = (float)(Math.Sin(arm2Rot + 0.15)) * 118 + arm2Pos.Y + 6;

            // The screen makes a half turn, from -π when folded to 0 when open.
            screenRot = (float)((1f - unfoldProgress) * -Math.PI);

            
            

        }

        public void Draw(GameTime gametime, SpriteBatch spriteBatch)
        {
            
            // The draw order sets the layering: arm2 goes first so arm1 overlaps it, and the
            // screen and shape go last, on top.
            spriteBatch.Draw(arm2, arm2Pos, null, Color.White, arm2Rot, arm2Origo, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(arm1, arm1Pos, null, Color.White, arm1Rot, arm1Origo, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(screen, screenPos, null, Color.White, screenRot, screenOrigo, 1f, SpriteEffects.None, 0f);
            if (currentShape.HasValue)
            {
                // The shape is drawn unrotated and unscaled, centred by shapeOrigin.
                spriteBatch.Draw(shapes[currentShape.Value-1], shapePosition, null, 
                    ((failTimer / 10) % 2 == 0 ? Color.White : Color.Red), 0, shapeOrigin, 1f, SpriteEffects.None, 0f);
            }
        }

    }
}
