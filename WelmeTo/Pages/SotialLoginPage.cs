/*
 * Runs a provider sign-in inside a WebView placed under a 60-unit action bar, for either Facebook
 * or VK as picked by the constructor argument. Each provider gets its own Navigated handler. When
 * the browser reaches that provider's redirect page, the handler reads the code parameter through
 * CodeFromUrl and stores it on UserInformation.Sotial. It then sets IsLoading on the root page of
 * the navigation stack and closes this page. The nested classes give Json.NET the shapes of the
 * provider responses, which are read through Serializer.
 */
using System;
using System.Collections.Generic;
using WelmeTo.DesignFiles;
using WelmeTo.Pages.GeneralPages;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace WelmeTo.Pages {
	public class SotialLoginPage : BasePage {
		private WebView _webView;

		/// <summary>
		/// The argument must be exactly "Facebook" or "VK", case-sensitive. Any other value leaves
		/// the web view with no source and no handler, so nothing closes the page on its own.
		/// </summary>
		public SotialLoginPage(string sotial) : base(true) {

			Rl.Children.Add(new ActionBar { IsBackCommand = true }, Constraint.RelativeToParent(parent => 0), Constraint.RelativeToParent(parent => 0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => 60));
			((RelativeLayout) UpActionBar.Children[1]).Children[1].IsVisible = false;
			_webView = new WebView {
				BackgroundColor = MyColor.Gray
			};

			switch(sotial)
			{
				case "Facebook":
					_webView.Navigated += webView_Navigated_Facebook;
					_webView.Source = "https://m.facebook.com/dialog/oauth/?app_id=YOUR_FACEBOOK_APP_ID&redirect_uri=http://www.facebook.com/connect/login_success.html&response_type=code,token&scope=public_profile,user_posts,manage_pages,publish_pages,publish_actions";
					break;
				case "VK":
					_webView.Navigated += webView_Navigated_VK;
					_webView.Source = "https://oauth.vk.com/authorize?client_id=YOUR_VK_CLIENT_ID&client_secret=YOUR_VK_CLIENT_SECRET&display=mobile&redirect_uri=https://oauth.vk.com/blank.html&scope=notify,photos,wall&response_type=code&v=5.40";
					break;
			}

			// Sits directly below the 60-unit action bar, and its height is the parent height
			// minus 60, so the two fill the page together.
			Rl.Children.Add(_webView, Constraint.Constant(0), Constraint.Constant(60), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height - 60));

			Content = Rl;
		}

		private void webView_Navigated_VK(object sender, WebNavigatedEventArgs e) {
			// Prefix matching accepts both schemes and lets any query or fragment follow the
			// redirect path.
			if(e.Url.StartsWith("http://oauth.vk.com/blank.html") || e.Url.StartsWith("https://oauth.vk.com/blank.html"))
			{
				// A redirect without a code (access denied) closes the page and signs nobody in.
				var code = CodeFromUrl(e.Url);
				if(code != null)
					UserInformation.Sotial.CodeVk = code;
				// Only the root page is told about the result; if it is not a BasePage, this page
				// is not closed here.
				var basePage = Main.ApplicationSetting.MainPage.Navigation.NavigationStack[0] as BasePage;
				if(basePage != null)
				{
					basePage.IsLoading = code != null;
					Main.ApplicationSetting.ClosePage(this);
				}
			}
		}

		private void webView_Navigated_Facebook(object sender, WebNavigatedEventArgs e) {
			if(e.Url.StartsWith("http://www.facebook.com/connect/login_success") || e.Url.StartsWith("https://www.facebook.com/connect/login_success"))
			{
				// For "...?code=abc#access_token=t" this stores "abc"; an error redirect has no code.
				var code = CodeFromUrl(e.Url);
				if(code != null)
					UserInformation.Sotial.CodeFb = code;
				var basePage = Main.ApplicationSetting.MainPage.Navigation.NavigationStack[0] as BasePage;
				if(basePage != null)
				{
					basePage.IsLoading = code != null;
					Main.ApplicationSetting.ClosePage(this);
				}
			}
		}

		/// <summary>
		/// The value of the redirect's code parameter, in its query or its fragment; null when there
		/// is none.
		/// </summary>
		private static string CodeFromUrl(string url)
		{
			// Query and fragment pieces are split alike and the first "code=" piece wins, e.g.
			// "...blank.html?code=abc&state=1" splits into "...blank.html", "code=abc", "state=1"
			// and returns "abc".
			foreach(var parameter in url.Split('?', '#', '&'))
			{
				if(parameter.StartsWith("code="))
					return parameter.Substring(5);
			}
			return null;
		}

		/// <summary>
		/// Property names match the JSON keys as written.
		/// </summary>
		public class VkAuthDeserialize {
			public string access_token { get; set; }

			public int expires_in { get; set; }

			public string user_id { get; set; }
		}

		/// <summary>
		/// Json.NET matches property names without regard to case by default, so Response binds a
		/// lowercase "response" key.
		/// </summary>
		public class VkDeserialize {
			public List<VkDeserializeResponce> Response { get; set; }
		}

		public class VkDeserializeResponce {
			public int id { get; set; }

			public string first_name { get; set; }

			public string last_name { get; set; }

			public string photo_max { get; set; }
		}

		/// <summary>
		/// Picture mirrors a nested picture.data object holding the image address and a silhouette
		/// flag.
		/// </summary>
		public class FacebookDeserialize {
			public string id { get; set; }

			public string Name { get; set; }

			public FacebookDeserializePicture Picture { get; set; }
		}

		public class FacebookDeserializePicture {

			public FacebookDeserializePictureData Data { get; set; }
		}

		public class FacebookDeserializePictureData {
			public bool IsSilhouette { get; set; }

			public string Url { get; set; }
		}
		
		/// <summary>
		/// Keys missing from the JSON leave their properties at default values.
		/// </summary>
		internal static class Serializer
		{
			internal static T Deserialize<T>(string json)
			{
				return JsonConvert.DeserializeObject<T>(json);
			}
		}
	}
}
