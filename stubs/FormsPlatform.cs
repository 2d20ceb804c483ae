// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init installs the Phone's platform services, and
// LoadApplication hands the application to the Phone, whose screen then shows its MainPage.
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.Forms
{
    public enum AndroidTitleBarVisibility
    {
        Default,
        Never
    }

    public static class Forms
    {
        public static void SetTitleBarVisibility(AndroidTitleBarVisibility visibility)
        {
        }

        public static void Init(Context activity, Bundle bundle)
        {
            Stubs.Phone.Current.InitForms();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : Activity
    {
        protected void LoadApplication(Application application)
        {
            Stubs.Phone.Current.LoadApplication(application);
        }
    }
}
