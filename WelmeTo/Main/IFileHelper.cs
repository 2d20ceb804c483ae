/*
 * Contract for reading the file at a given path into a byte array.
 */
namespace WelmeTo.Main
{
   public interface IFileHelper
    {
        byte[] ReadFile(string filePath);
    }
}
