/*
 * Android implementation of IFileHelper, registered with DependencyService, returning a file's
 * whole contents as a byte array.
 */
using System.IO;
using WelmeTo.Main;

[assembly: Xamarin.Forms.Dependency(typeof(WelmeTo.Droid.FileHelper))]
namespace WelmeTo.Droid
{
    public class FileHelper : IFileHelper
    {
        public byte[] ReadFile(string filePath)
        {
            return File.ReadAllBytes(filePath);
        }
    }
}
