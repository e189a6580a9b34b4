namespace Common.Capture
{
    using System;
    using System.IO;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Media;


    public class ScreenCapturer
    {
        string _name;

        /// <summary>
        /// Constructor initializes the RenderTarget where captured frames are stored.
        /// </summary>
        /// <param name="name">prefix used for the names of saved pictures</param>
        /// <param name="gdevice">associated graphics device</param>
        /// <param name="width">requested width of the capture in pixels</param>
        /// <param name="height">requested height of the capture in pixels</param>
        public ScreenCapturer(string name, GraphicsDevice gdevice, int width, int height)
        {
            RenderTarget = new RenderTarget2D(gdevice, width, height);
            _name = name;
        }

        /// <summary>
        /// Accessor for our RenderTarget where we eventually store our frames
        /// </summary>
        public RenderTarget2D RenderTarget { get; set; }

        /// <summary>
        /// Uses the built in library to save the current frame stored in our RenderTarget to
        /// jpeg and store it in the device media library
        /// </summary>
        public void SaveFrameAsJpeg()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                RenderTarget.SaveAsJpeg(stream, RenderTarget.Width, RenderTarget.Height);
                stream.Seek(0, SeekOrigin.Begin);
                using (MediaLibrary library = new MediaLibrary())
                {
                    string name = _name + DateTime.Now.ToString("yyyy-MM-dd_HH:mm:ss");
                    library.SavePicture(name, stream);
                }
            }
        }
    }
}
