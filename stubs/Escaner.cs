// Stand-in for ZXing.Net.Mobile's scanner (a camera): the phone is asked for the scanned text;
// an empty answer is a cancel. The result is ZXing.Net's own Result.
using System.Threading.Tasks;
using Stubs;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public string TopText { get; set; }
        public string BottomText { get; set; }

        public async Task<Result> Scan()
        {
            string texto = await Dispositivo.Preguntar("[escaner] " + TopText + " / " + BottomText + ":");
            return string.IsNullOrEmpty(texto) ? null : new Result(texto, null, null, BarcodeFormat.QR_CODE);
        }
    }
}
