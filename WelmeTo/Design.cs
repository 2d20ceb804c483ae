/*
 * Holds the shared app colors and a scale factor based on screen width. MyColor builds a new Color
 * on every read, either from RGB values in the 0 to 255 range or from Forms' named colors. Design
 * scales sizes by the display width reported by SettingProject.Device.
 */
using Xamarin.Forms;

namespace WelmeTo
{
    public static class MyColor
    {
        public static Color GrayForPartner { get { return Color.FromRgb(213, 213, 213); } }
        public static Color White { get { return Xamarin.Forms.Color.White; } }
        public static Color Black { get { return Xamarin.Forms.Color.Black; } }
        public static Color Gray { get { return Xamarin.Forms.Color.FromRgb(86, 86, 86); } }
        public static Color Yellow { get { return Xamarin.Forms.Color.FromRgb(244, 198, 16); } }
        public static Color WhiteGray { get { return Xamarin.Forms.Color.FromRgb(230, 230, 230); } }
        public static Color Transparent { get { return Xamarin.Forms.Color.Transparent; } }
        public static Color DarkGray { get { return Xamarin.Forms.Color.FromRgb(37, 37, 37); } }
        public static Color GrayToLabel { get { return Xamarin.Forms.Color.FromRgb(149, 149, 149); } }
    }

    public static class Design
    {
        /// <summary>
        /// Recomputed on every read as the display width divided by 640. A display 1080 wide gives
        /// 1.6875, so CalculateNewSize(40) returns 67.5.
        /// </summary>
        public static float Proportion
        {
            get
            {
                return SettingProject.Device.Display.Width / 640f;
            }
        }

        public static float CalculateNewSize(float sizeOnMaket)
        {
            return Proportion*sizeOnMaket;
        }

        public static float DefPadding = 15;
        public static float DefPaddingForText = 10;
        public static float DefPaddingForImage = 5;
    }
}
