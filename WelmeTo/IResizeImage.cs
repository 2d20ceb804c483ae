/*
 * Contract for resizing an image that is passed in and returned as raw bytes.
 */
namespace WelmeTo
{
    public interface IResizeImage
    {
        byte[] Resize(byte[] array);
    }

}
