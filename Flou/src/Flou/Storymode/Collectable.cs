using Microsoft.Xna.Framework.Graphics;

namespace Flou.Storymode
{
    /// <summary>
    /// A bonus item a mode hands out: the spawner names its texture, the mode loads it.
    /// </summary>
    public class Collectable
    {
        public string TextureName { get; set; }
        public Texture2D Texture { get; set; }
    }
}
