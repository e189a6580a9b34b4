// Stand-in for the phone's picture library: MonoGame's MediaLibrary has no SavePicture, so this
// stores the picture as a JPEG file in the user's pictures folder.
namespace Microsoft.Xna.Framework.Media
{
    using System;
    using System.IO;

    public static class MediaLibraryPictures
    {
        public static void SavePicture(this MediaLibrary library, string name, Stream source)
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.Create);
            using (var file = File.Create(Path.Combine(folder, name + ".jpg")))
            {
                source.CopyTo(file);
            }
        }
    }
}
