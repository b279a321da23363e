using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Process
{
    /// <summary>
    /// Turns images into the PNG bytes the database keeps, and back.
    /// </summary>
    public static class Picture
    {
        public static byte[] ToBytes(Image Image)
        {
            if (Image == null)
                return null;
            using (MemoryStream stream = new MemoryStream())
            {
                Image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Throws on null or on bytes that are no image; the callers catch it.
        /// </summary>
        public static Image ToImage(byte[] Bytes)
        {
            if (Bytes == null)
                throw new ArgumentNullException("Bytes");
            return new Bitmap(new MemoryStream(Bytes));
        }
    }
}
