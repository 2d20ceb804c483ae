/*
 * Re-encodes image bytes as JPEG at quality 20 for shared code through DependencyService. The
 * pixel dimensions stay the same, and only the compression makes the data smaller.
 */
using Android.Graphics;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(WelmeTo.Droid.ResizeImage))]

namespace WelmeTo.Droid
{
    public class ResizeImage : IResizeImage
    {
        public byte[] Resize (byte[] array)
        {
            using (var stream = new MemoryStream ()) {

                // Bytes that cannot be decoded give a null bitmap, so the Compress call below
                // throws.
                var bitmap = BitmapFactory.DecodeByteArray (array, 0, array.Length);
                bitmap.Compress (Bitmap.CompressFormat.Jpeg, 20/*quality*/, stream);
                // This frees the bitmap's native pixel memory at once, after the JPEG bytes are
                // already in the stream.
                bitmap.Recycle ();
                return stream.ToArray ();

            }

        }
    }
}
