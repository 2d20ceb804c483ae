/*
 * Signs a user in through VK or Facebook and posts an image to their wall. Assigning CodeVk or
 * CodeFb runs SignIn on a worker thread, which trades the code for a token through Request, reads
 * the profile into UserInformation and then sets IsUserLogin on the main thread. Any failure
 * instead clears the first page's loading state and shows a toast. PublishNewNoteOnWall reuses the
 * Token kept from that sign-in and, once the network accepts the post, records it on the server.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Toasts.Forms.Plugin.Abstractions;
using WelmeTo.Main;
using WelmeTo.Pages;
using WelmeTo.Pages.GeneralPages;
using Xamarin.Forms;

namespace WelmeTo
{
    /// <summary>
    /// Вход через соцсети и публикация на стене. The web login (SotialLoginPage) hands back a code;
    /// the code is exchanged for a token, the profile is read, and IsUserLogin tells EnterPage to sign
    /// in to the server.
    /// </summary>
    public class SotialWork
    {
        /// <summary>
        /// A single static client serves every instance; Request blocks on it, and both of its
        /// callers here run inside Task.Run.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        public string SotialId { get; private set; }
        public string UserTypeAuth { get; set; }
        public string Token { get; set; }

        /// <summary>
        /// Write-only: the assignment returns at once, and the sign-in result shows up only through
        /// IsUserLogin or the error toast.
        /// </summary>
        public string CodeVk
        {
            set { Task.Run(() => SignIn("VK", value)); }
        }

        public string CodeFb
        {
            set { Task.Run(() => SignIn("Facebook", value)); }
        }

        public void Auth(string sotial)
        {
            ApplicationSetting.GoToPage(new SotialLoginPage(sotial));
        }

        /// <summary>
        /// Any exception from either request, the JSON parsing, the indexing or the Uri
        /// construction lands in the single catch below; profile fields already assigned by then
        /// stay in UserInformation, but IsUserLogin is not set.
        /// </summary>
        private void SignIn(string sotial, string code)
        {
            try
            {
                if (sotial == "VK")
                {
                    var auth = Request<SotialLoginPage.VkAuthDeserialize>(HttpMethod.Get, SettingProject.VkOAuthAddress + "access_token?client_id=YOUR_VK_CLIENT_ID&client_secret=YOUR_VK_CLIENT_SECRET&redirect_uri=https://oauth.vk.com/blank.html&code=" + Uri.EscapeDataString(code));
                    // Only the first user of the reply is read; an empty Response list throws and
                    // is handled as a failed sign-in.
                    var profile = Request<SotialLoginPage.VkDeserialize>(HttpMethod.Get, SettingProject.VkApiAddress + "users.get?user_ids=" + auth.user_id + "&fields=photo_max&access_token=" + auth.access_token + "&v=5.40").Response[0];
                    SotialId = auth.user_id;
                    Token = auth.access_token;
                    UserInformation.Name = profile.first_name;
                    UserInformation.FamaliName = profile.last_name;
                    UserInformation.AvatarImage = new Uri(profile.photo_max);
                }
                else
                {
                    // The Facebook token reply is read with the VK token type; only its
                    // access_token is used.
                    var auth = Request<SotialLoginPage.VkAuthDeserialize>(HttpMethod.Get, SettingProject.FacebookApiAddress + "oauth/access_token?client_id=YOUR_FACEBOOK_APP_ID&redirect_uri=http://www.facebook.com/connect/login_success.html&client_secret=YOUR_FACEBOOK_APP_SECRET&code=" + Uri.EscapeDataString(code));
                    var profile = Request<SotialLoginPage.FacebookDeserialize>(HttpMethod.Get, SettingProject.FacebookApiAddress + "me?fields=id,name,picture&access_token=" + auth.access_token);
                    // Splits at the first space only: "A B C" gives name "A" and surname "B C",
                    // and a single word leaves the surname empty.
                    var names = profile.Name.Split(new[] { ' ' }, 2);
                    SotialId = profile.id;
                    Token = auth.access_token;
                    UserInformation.Name = names[0];
                    UserInformation.FamaliName = names.Length > 1 ? names[1] : "";
                    UserInformation.AvatarImage = new Uri(profile.Picture.Data.Url);
                }
                UserTypeAuth = sotial;
                // Set last and on the main thread, so anything reacting to it sees UserTypeAuth,
                // Token and the profile already filled.
                Device.BeginInvokeOnMainThread(() => UserInformation.IsUserLogin = true);
            }
            catch (Exception)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The login page left the first page loading; a failed sign-in gives it back.
                    var basePage = ApplicationSetting.MainPage.Navigation.NavigationStack[0] as BasePage;
                    // The root of the stack may not be a BasePage; then only the toast is shown.
                    if (basePage != null)
                        basePage.IsLoading = false;
                    SettingProject.CreateToast("Ошибка", "Не удалось войти через " + sotial, ToastNotificationType.Error);
                });
            }
        }

        /// <summary>
        /// Публикует образ, открытый на экране (SourceForPullOnWall, the best look after a vote), на
        /// стене пользователя и сообщает о публикации серверу
        /// </summary>
        public void PublishNewNoteOnWall(string network, decimal? shopId, decimal? photoId)
        {
            var message = "Мой образ в Look&Like";
            // Read before Task.Run, so the post uses the source current at the call; null if none
            // is set.
            var photo = UserInformation.SourceForPullOnWall?.ToString();
            Task.Run(() =>
            {
                try
                {
                    // Any network name other than "VK" is posted to Facebook, as a link rather
                    // than an attachment.
                    if (network == "VK")
                    {
                        Request<JObject>(HttpMethod.Post, SettingProject.VkApiAddress + "wall.post", new Dictionary<string, string>
                        {
                            { "message", message }, { "attachments", photo }, { "access_token", Token }, { "v", "5.40" }
                        });
                    }
                    else
                    {
                        Request<JObject>(HttpMethod.Post, SettingProject.FacebookApiAddress + "me/feed", new Dictionary<string, string>
                        {
                            { "message", message }, { "link", photo }, { "access_token", Token }
                        });
                    }
                    // The server hears of the post only after the wall request succeeded; a false
                    // reply gives no toast, and an exception from either step gives the error
                    // toast.
                    if (SettingProject.Service.AddNewPublication(shopId, photoId, network))
                        SettingProject.CreateToast("Образ опубликован");
                }
                catch (Exception)
                {
                    SettingProject.CreateToast("Ошибка", "Не удалось опубликовать образ", ToastNotificationType.Error);
                }
            });
        }

        /// <summary>
        /// A refused request (an error status or an "error" in the reply) throws.
        /// </summary>
        private static T Request<T>(HttpMethod method, string url, Dictionary<string, string> form = null)
        {
            var request = new HttpRequestMessage(method, url);
            if (form != null)
                request.Content = new FormUrlEncodedContent(form);
            var response = Client.SendAsync(request).Result;
            var text = response.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
            // A success reply whose top-level JSON object has an "error" key still throws, with
            // the whole text as message; a body that is not a JSON object makes Parse throw.
            if (JObject.Parse(text)["error"] != null)
                throw new InvalidOperationException(text);
            return JsonConvert.DeserializeObject<T>(text);
        }
    }

    /// <summary>
    /// Магазин и фотография для публикации на стене
    /// </summary>
    public static class ForPublishSotial
    {
        public static decimal? ShopId;
        public static decimal? PhotoId;
    }
}
