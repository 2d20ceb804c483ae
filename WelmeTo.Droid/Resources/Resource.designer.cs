// The drawable ids that the Android build generates from Resources/drawable (numbered in name
// order, as the resource compiler does); only the ones that the code uses.
namespace WelmeTo.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int icon_new = 0x7f02000b;
            public const int logo = 0x7f02000c;
        }
    }
}
