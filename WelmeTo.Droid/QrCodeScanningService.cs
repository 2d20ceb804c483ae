/*
 * Exposes ZXing's camera scanner to Xamarin.Forms DependencyService, and ScanAsync returns the
 * decoded text, or null when Scan gives no result.
 */
using System;
using System.Threading.Tasks;
using ZXing.Mobile;

[assembly: Xamarin.Forms.Dependency(typeof(WelmeTo.Droid.QrCodeScanningService))]

namespace WelmeTo.Droid
{
    public class QrCodeScanningService : IQrCodeScanningService
    {
        public async Task<string> ScanAsync()
        {
            var scanner = new MobileBarcodeScanner();
            var result = await scanner.Scan();
            return result?.Text;
        }
    }
}
