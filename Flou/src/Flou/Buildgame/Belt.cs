/*
 * Runs the build game's conveyor belt. It scrolls a belt texture, turns two wheels, and carries
 * one shape sprite from off-screen left to a stop point and then off to the right. The belt moves
 * only while the shape is travelling or has been marked complete from outside. nextShape takes
 * shapes from a shuffled deck of indices 1 to 7. LoadContent must run before Begin, because it
 * creates shapeList and the texture list.
 */
namespace Flou.Buildgame {
	using System;
	using System.Collections.Generic;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Audio;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.GamerServices;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.Media;
	using System.IO.IsolatedStorage;

	class Belt {

		private Texture2D beltTex, wheel1, wheel2, shape1, shape2, shape3, shape4, shape5, shape6, shape7;

		private Vector2 wheel1Origo, wheel2Origo, wheel1Pos, wheel2Pos;

		private float wheel1Rot = 0, wheel2Rot = 0;

		/// <summary>
		/// Total scroll distance in pixels; Draw uses it modulo the texture width.
		/// </summary>
		private float position;
		public float Position { get { return position; } set { position = value; } }

		private Rectangle _sourceRect, drawRect;

		/// <summary>
		/// Not assigned in this class; it must be set before the first shuffle in nextShape.
		/// </summary>
		public Random rnd;

		public List<int> shapeList;

		/// <summary>
		/// 1-based index into shapes, so every lookup subtracts 1.
		/// </summary>
		public int CurrentShape = 1;
		public int ShapeAmount = 0;
		public bool ShapeInPosition; 
		public bool ShapeComplete;
		public bool ShapesDone;

		/// <summary>
		/// Shapes handed out since Begin; nextShape compares it with ShapeAmount to set ShapesDone.
		/// </summary>
		private int opened = 0;

		public Vector2 shapePosition;

		private List<Texture2D> shapes;

		public Belt() {
			Position = 0;
		}

		public void Reset() {
		}

		public void End() { }
		public void Begin() {
			shapeList.Clear();
			opened = 0;
			ShapesDone = false;

			nextShape();
		}

		public void LoadContent(ContentManager Content) {

			shapePosition = new Vector2();
			shapeList = new List<int>();

			beltTex = Content.Load<Texture2D>("build\\liukuhihna");
			
			_sourceRect = new Rectangle(0, 0, 800, beltTex.Height);
			drawRect = new Rectangle(0, 306, 800, beltTex.Height);

			wheel1 = Content.Load<Texture2D>("build\\ratas1");
			wheel2 = Content.Load<Texture2D>("build\\ratas2");

			wheel1Origo = new Vector2(wheel1.Width / 2, wheel1.Height / 2);
			wheel2Origo = new Vector2(wheel2.Width / 2, wheel2.Height / 2);

			wheel2Pos = new Vector2(615, 450);
			wheel1Pos = new Vector2(730, 400);

			shape1 = Content.Load<Texture2D>("build\\shape1");
			shape2 = Content.Load<Texture2D>("build\\shape2");
			shape3 = Content.Load<Texture2D>("build\\shape3");
			shape4 = Content.Load<Texture2D>("build\\shape4");
			shape5 = Content.Load<Texture2D>("build\\shape5");
			shape6 = Content.Load<Texture2D>("build\\shape6");
			shape7 = Content.Load<Texture2D>("build\\shape7");

			shapes = new List<Texture2D>();
			shapes.Add(shape1);
			shapes.Add(shape2);
			shapes.Add(shape3);
			shapes.Add(shape4);
			shapes.Add(shape5);
			shapes.Add(shape6);
			shapes.Add(shape7);

		}

		public void Update(GameTime gametime) {
			
			if ( !ShapeInPosition || ShapeComplete ) {

				// Later shapes move twice as fast as the first, and a completed shape leaves twice
				// as fast as it arrives: first shape 4 px per update in and 8 out, later shapes 8
				// in and 16 out.
				int amount = opened > 0 ? (ShapeComplete ? 16 : 8) : (ShapeComplete ? 8 : 4);

				Position += amount;

				shapePosition.X += amount;

				// The wheels turn opposite ways in step with the belt; 8 px of travel adds 0.104
				// rad to one and subtracts about 0.114 from the other.
				wheel1Rot += amount * 0.013f;
				wheel2Rot -= amount * 0.0143f;

			}

			// Stops the belt once the shape's centre passes x = 566; a 200 px wide shape stops
			// when X exceeds 466.
			if ( shapePosition.X > 566 - shapes[CurrentShape-1].Width/2) {
				ShapeInPosition = true;
			}

			

			if ( ShapeComplete && shapePosition.X > 800) {
				nextShape();
			}

		}

		private void nextShape() {
			// Once the quota is used up, the current shape and its flags stay unchanged.
			if ( opened >= ShapeAmount )
				ShapesDone = true;

			if ( !ShapesDone ) {
				if ( shapeList.Count == 0 ) {
					var order = new List<int>();
					for ( int i = 1; i <= shapes.Count; i++ )
						order.Add(i);

					// Draws the remaining indices in random order, so each shape appears once
					// before any repeats.
					while ( order.Count > 0 ) {
						int r = rnd.Next() % order.Count;
						shapeList.Add(order[r]);
						order.RemoveAt(r);
					}
				}

				opened++;

				CurrentShape = shapeList[0];
				shapeList.RemoveAt(0);

				// The shape's bottom sits 15 px below the belt top at y = 306, and it starts one
				// full width left of the screen.
				shapePosition.Y = drawRect.Y - shapes[CurrentShape-1].Height + 15;
				shapePosition.X = -shapes[CurrentShape-1].Width;
				ShapeInPosition = false;
				ShapeComplete = false;
			}
		}

		public void Draw(GameTime gametime, SpriteBatch spriteBatch) {

			drawRect.X = 0;
			drawRect.Width = 800;
			// As Position grows, the source column drops, so the image slides right. With a 1000
			// px texture and Position 300, X is 700: columns 700–1000 fill screen 0–300, and the
			// wrap draws columns 0–500 at screen 300–800.
			_sourceRect.X = beltTex.Width - (int)Position % beltTex.Width;
			_sourceRect.Width = 800;
			// With fewer than 800 columns left after X, the belt is drawn in two pieces; the
			// shared Draw call below draws the second.
			if ( _sourceRect.X + 800 > beltTex.Width ) {
				_sourceRect.Width = beltTex.Width - _sourceRect.X;
				drawRect.Width = _sourceRect.Width;
				drawRect.X = 0;
				spriteBatch.Draw(beltTex , drawRect , _sourceRect , Color.White);
				drawRect.Width = 800 - _sourceRect.Width;
				drawRect.X = _sourceRect.Width;
				_sourceRect.X = 0;
				_sourceRect.Width = drawRect.Width;
			}
			spriteBatch.Draw(beltTex, drawRect, _sourceRect, Color.White);

			spriteBatch.Draw(shapes[CurrentShape-1], shapePosition, Color.White);

			spriteBatch.Draw(wheel1, wheel1Pos, null, Color.White, wheel1Rot, wheel1Origo, 1, SpriteEffects.None, 0);
			spriteBatch.Draw(wheel2, wheel2Pos, null, Color.White, wheel2Rot, wheel2Origo, 1, SpriteEffects.None, 0);
		}


	}
}
