using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace Flou.Slider
{
    class Slider
    {
        // List of textures    
        private List<Texture2D> images = new List<Texture2D>();
        public Vector2 position = new Vector2();

        // Tile number held by each grid spot
        private int[,] grid = new int[4, 4];

        // The width and height of each square
        private int squareWidth = 110;
        private int squareHeight = 110;

        // The free position for our empty square
        private Vector2 free = new Vector2(3, 3);

        // Font we're going to use
        SpriteFont font;

        // The texture of one tile
        private Texture2D tileTexture;
        private List<Texture2D> textures = new List<Texture2D>();
        private List<Vector2> positions = new List<Vector2>();

        private ParticleEngine _particleEngine = new ParticleEngine();
        public bool complete;

        /// <summary>
        /// Load our font, the puzzle texture and the particle texture
        /// </summary>
        public void LoadContent(ContentManager content, GraphicsDevice device)
        {
            // Load the texture for our slider
            Texture2D texture = content.Load<Texture2D>("puzzle");

            // Parse through the rows and columns and store the appropriate values in both the grid, positions, and textures lists.
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    grid[i, j] = i * 4 + j + 1;
                    // Create the texture
                    tileTexture = new Texture2D(device, squareWidth, squareHeight);

                    // Create an array of data to store the texture
                    int[] data = new int[squareHeight * squareWidth];

                    // Create the square to copy from the big texture
                    Rectangle square = new Rectangle(j * squareWidth, i * squareHeight, squareWidth, squareHeight);

                    // Copy the proper data from the big texture
                    texture.GetData(0, square, data, 0, squareWidth * squareHeight);

                    // Set the texture data.
                    tileTexture.SetData(data);
                    textures.Add(tileTexture);
                    positions.Add(new Vector2(j * squareWidth, i * squareHeight));
                }
            
            // Create our particle manager
            _particleEngine = new ParticleEngine();
            // Create a new dictionary to hold our particle textures
            Dictionary<ParticleEngine.Type, Texture2D> pset = new Dictionary<ParticleEngine.Type, Texture2D>();
            // Add the appropriate entries to the dictionary
            pset.Add(ParticleEngine.Type.DEFAULT, content.Load<Texture2D>("4pxparticle"));
            // Initialize ParticleEngine
            _particleEngine.initialize(pset);

            // Set the position of the puzzle on the screen
            position = new Vector2(device.Viewport.Width / 2 - squareWidth * 2 + 100, device.Viewport.Height / 2 - squareHeight * 2);
            // Load our font 
            font = content.Load<SpriteFont>("menufont");
        }

        /// <summary>
        /// Shuffles the puzzle
        /// </summary>
        public void scramble(int seed)
        {
            // Create our randon number generator using the seed
            Random rand = new Random(seed);
            
            // Create a list of our possible positions
            List<int> remainingTiles = new List<int>();
            for (int i = 0; i < 16; i++)
                remainingTiles.Add(i + 1);

            // Parse all possible values
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    // Generate a random number associated with a grid spot.
                    int pick = rand.Next() % remainingTiles.Count;
                    // Store this grid spot
                    grid[i, j] = remainingTiles[pick];

                    // Set the correct locations
                    positions[grid[i, j] - 1] = new Vector2(j * squareWidth, i * squareHeight);

                    // Store empty location
                    if (remainingTiles[pick] == 16)
                    {
                        free.X = j;
                        free.Y = i;
                    }
                    // Delete this position
                    remainingTiles.RemoveAt(pick);
                }

            // Half of all orders cannot be solved: their parity differs from the gap's distance to its home.
            // Swapping two tiles of a row without the gap turns such an order into a solvable one.
            int parity = (int)(6 - free.X - free.Y);
            for (int k = 0; k < 16; k++)
                for (int l = k + 1; l < 16; l++)
                    if (grid[k / 4, k % 4] > grid[l / 4, l % 4])
                        parity++;
            if (parity % 2 == 1)
            {
                int row = free.Y == 0 ? 1 : 0;
                int tile = grid[row, 0];
                grid[row, 0] = grid[row, 1];
                grid[row, 1] = tile;
                positions[grid[row, 0] - 1] = new Vector2(0, row * squareHeight);
                positions[grid[row, 1] - 1] = new Vector2(squareWidth, row * squareHeight);
            }

            complete = false;
        }
   

        public void Update(GameTime gameTime, Vector2? tapPosition)
        {
            // Has a tap been detected?
            if (tapPosition != null)
            {
                // Calculate the spot being tapped in grid positions.
                int x = (int)Math.Floor((tapPosition.Value.X - position.X) / squareWidth);
                int y = (int)Math.Floor((tapPosition.Value.Y - position.Y) / squareHeight);

                // Check that the tap lies inside the grid
                if (x >= 0 && x < 4 && y >= 0 && y < 4)
                {
                    // Direction indicators
                    int changeX = 0;
                    int changeY = 0;

                    // Check for horizontal free positions
                    if (free.Y == y && free.X < x)
                        changeX = 1;
                    else if (free.Y == y && free.X > x)
                        changeX = -1;

                    // Check for vertical free positions
                    if (free.X == x && free.Y < y)
                        changeY = 1;
                    else if (free.X == x && free.Y > y)
                        changeY = -1;

                    // Check to see if horizontal movement is possible
                    if (changeX != 0)
                    {
                        // Move to the same value, copy from the previous
                        for (int i = (int)free.X; i != x; i += changeX)
                            grid[y, i] = grid[y, i + changeX];
                    }
                    // Check to see if vertical movement is possible
                    else if (changeY != 0)
                    {
                        for (int i = (int)free.Y; i != y; i += changeY)
                            grid[i, x] = grid[i + changeY, x];
                    }

                    // update the free position
                    if (changeX != 0 || changeY != 0)
                    {
                        free.X = x;
                        free.Y = y;

                        // Mark empty spot
                        grid[y, x] = 16;
                    }
                }
            }

            // Set the default value for completion
            complete = true;
            // Move all squares
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    complete = complete && (grid[i, j] == i * 4 + j + 1);

                    int count = 0;
                    // textures that need to be moved
                    Vector2 toMove = positions[grid[i, j] - 1];
                    // Check whether the texture is away from its grid spot
                    bool isMoving = toMove.X != j * squareWidth || toMove.Y != i * squareHeight;

                    // Move in the correct direction at a speed of 30, snapping once close enough
                    if (toMove.X < j * squareWidth)
                        toMove.X += 30;
                    else if (toMove.X > j * squareWidth)
                        toMove.X -= 30;

                    if (Math.Abs(toMove.X - j * squareWidth) < 31)
                    {
                        toMove.X = j * squareWidth;
                        count++;
                    }

                    // Move in the correct direction at a speed of 30, snapping once close enough
                    if (toMove.Y < i * squareHeight)
                        toMove.Y += 30;
                    else if (toMove.Y > i * squareHeight)
                        toMove.Y -= 30;

                    if (Math.Abs(toMove.Y - i * squareHeight) < 31)
                    {
                        toMove.Y = i * squareHeight;
                        count++;
                    }

                    positions[grid[i, j] - 1] = toMove;

                    // Create sparkles along the edges when we're done moving the texture for this grid spot
                    if (isMoving == true && count == 2 && grid[i, j] != 16)
                    {
                        _particleEngine.spawn(toMove + position, position + new Vector2(toMove.X, toMove.Y + squareHeight), 20, 2, 4, 4, -0.2, -0.2, 0.4, 0.4, ParticleEngine.Type.DEFAULT);
                        _particleEngine.spawn(toMove + position, position + new Vector2(toMove.X + squareWidth, toMove.Y), 20, 2, 4, 4, -0.2, -0.2, 0.4, 0.4, ParticleEngine.Type.DEFAULT);
                        _particleEngine.spawn(toMove + position + new Vector2(squareWidth, 0), position + new Vector2(toMove.X + squareWidth, toMove.Y + squareHeight), 20, 2, 4, 4, -0.2, -0.2, 0.4, 0.4, ParticleEngine.Type.DEFAULT);
                        _particleEngine.spawn(toMove + position + new Vector2(0, squareHeight), position + new Vector2(toMove.X + squareWidth, toMove.Y + squareHeight), 20, 2, 4, 4, -0.2, -0.2, 0.4, 0.4, ParticleEngine.Type.DEFAULT);
                    }
                }
            // Update our particle engine
            _particleEngine.update();
        }

     
        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    // Draw the proper texture and its number overlay
                    if (grid[i, j] != 16)
                    {
                        spriteBatch.Draw(textures[grid[i, j] - 1], positions[grid[i, j] - 1] + position, Color.White);
                        spriteBatch.DrawString(font, "" + grid[i, j], positions[grid[i, j] - 1] + position, Color.White);
                    }

            // Jump in and out of sprite writing to draw the particles on this layer
            spriteBatch.End();
            _particleEngine.draw(spriteBatch);
            spriteBatch.Begin();
        }
    }
}
