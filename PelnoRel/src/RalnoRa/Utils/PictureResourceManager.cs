using System.IO;
using System.Linq;

namespace RalnoRa.Utils
{
    public static class PictureResourceManager
    {
        /// <summary>
        /// The picture file named after that id in the data folder's pictures/, or null when there is none.
        /// </summary>
        public static MemoryStream GetImageStream(int pictureId)
        {
            string folder = Path.Combine(GlobalVars.DataFolder, "pictures");
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, pictureId + ".*").FirstOrDefault() : null;

            return file == null ? null : new MemoryStream(File.ReadAllBytes(file));
        }
    }
}
