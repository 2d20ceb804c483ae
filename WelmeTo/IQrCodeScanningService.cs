/*
 * Contract for scanning a QR code asynchronously, with the result as a string.
 */
using System.Threading.Tasks;


namespace WelmeTo
{
    public interface IQrCodeScanningService
    {
        Task<string> ScanAsync();
    }
}
