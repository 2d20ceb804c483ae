// Stand-in for the VK and Facebook sign-in services (OAuth code -> token -> profile,
// and the wall post), served on this machine's loopback. The networks' web login page
// is not served: the "code" handed back through the redirect is taken as the login of
// the account that signed in there. Accounts come from SignInAccounts.json.
#nullable disable
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using System.Threading.Tasks;
using System.Web;

namespace SocialNetworks
{
    public class SignInServer : IDisposable
    {
        private static readonly JsonSerializerOptions ReadOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
            PropertyNameCaseInsensitive = true
        };
        private static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
        };
        private static readonly object VkAuthError = new { error = new { error_code = 5, error_msg = "User authorization failed: invalid access_token." } };
        private static readonly object FbAuthError = new { error = new { message = "Invalid OAuth access token.", type = "OAuthException", code = 190 } };

        private readonly HttpListener _listener;
        private readonly Accounts _accounts;
        private readonly Dictionary<string, VkAccount> _vkTokens = new Dictionary<string, VkAccount>();
        private readonly Dictionary<string, FbAccount> _fbTokens = new Dictionary<string, FbAccount>();
        private int _nextPostId = 1;

        private SignInServer(HttpListener listener, string baseAddress)
        {
            _listener = listener;
            BaseAddress = baseAddress;
            var json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "SignInAccounts.json"));
            _accounts = JsonSerializer.Deserialize<Accounts>(json, ReadOptions);
        }

        public string BaseAddress { get; }

        // One line per wall post received; lock the list when reading it.
        public List<string> Posts { get; } = new List<string>();

        public static SignInServer Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var baseAddress = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(baseAddress);
            var server = new SignInServer(listener, baseAddress);
            listener.Start();
            Task.Run(server.Loop);
            return server;
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                try
                {
                    Handle(context.Request, context.Response);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("SignInServer: " + e);
                    context.Response.StatusCode = 500;
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var rawUrl = request.RawUrl ?? "/";
            int mark = rawUrl.IndexOf('?');
            var path = mark < 0 ? rawUrl : rawUrl.Substring(0, mark);
            var query = HttpUtility.ParseQueryString(mark < 0 ? "" : rawUrl.Substring(mark + 1), Encoding.UTF8);
            if (request.HasEntityBody && (request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded"))
            {
                using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
                var form = HttpUtility.ParseQueryString(reader.ReadToEnd(), Encoding.UTF8);
                foreach (string key in form)
                {
                    query[key] = form[key];
                }
            }
            var route = request.HttpMethod + " " + path;
            _vkTokens.TryGetValue(query["access_token"] ?? "", out var vkUser);
            _fbTokens.TryGetValue(query["access_token"] ?? "", out var fbUser);

            // Any login listed for the network works here as a code, and the same code can be
            // exchanged for any number of tokens, whereas a real OAuth code is single-use. The
            // tokens issued here never lapse, whatever expires_in says.
            if (route == "GET /vk/oauth/access_token")
            {
                var account = _accounts.Vk.FirstOrDefault(a => a.Login == query["code"]);
                Reply(response, account == null ? 401 : 200, account == null
                    ? new { error = "invalid_grant", error_description = "Code is invalid or expired." }
                    : (object)new { access_token = NewToken(_vkTokens, account), expires_in = 86400, user_id = account.Id });
            }
            else if (route == "GET /vk/method/users.get")
            {
                // The stub always adds photo_max and ignores any fields argument, whereas VK
                // returns the photo only when fields asks for it. The photo URL points at a path
                // this server does not route, so fetching it falls to the 404 branch.
                Reply(response, 200, vkUser == null ? VkAuthError : new
                {
                    response = new[] { new { id = vkUser.Id, first_name = vkUser.FirstName, last_name = vkUser.LastName, photo_max = BaseAddress + "vk/photo/" + vkUser.Id + ".jpg" } }
                });
            }
            else if (route == "POST /vk/method/wall.post")
            {
                Reply(response, 200, vkUser == null ? VkAuthError
                    : new { response = new { post_id = AddPost("VK " + vkUser.Id, query["message"], query["attachments"]) } });
            }
            else if (route == "GET /fb/oauth/access_token")
            {
                var account = _accounts.Facebook.FirstOrDefault(a => a.Login == query["code"]);
                Reply(response, account == null ? 400 : 200, account == null
                    ? new { error = new { message = "Invalid verification code format.", type = "OAuthException", code = 100 } }
                    : (object)new { access_token = NewToken(_fbTokens, account), token_type = "bearer", expires_in = 5183944 });
            }
            else if (route == "GET /fb/me")
            {
                // Facebook's /me gives only id and name unless fields asks for more. This stub
                // always adds picture, and the picture's url, like photo_max above, is answered
                // with 404 here.
                Reply(response, fbUser == null ? 400 : 200, fbUser == null ? FbAuthError : new
                {
                    id = fbUser.Id,
                    name = fbUser.Name,
                    picture = new { data = new { is_silhouette = false, url = BaseAddress + "fb/photo/" + fbUser.Id + ".jpg" } }
                });
            }
            else if (route == "POST /fb/me/feed")
            {
                Reply(response, fbUser == null ? 400 : 200, fbUser == null ? FbAuthError
                    : new { id = fbUser.Id + "_" + AddPost("Facebook " + fbUser.Id, query["message"], query["link"]) });
            }
            else
            {
                response.StatusCode = 404;
            }
        }

        private static string NewToken<T>(Dictionary<string, T> tokens, T account)
        {
            var token = Convert.ToHexString(Guid.NewGuid().ToByteArray()).ToLowerInvariant();
            tokens[token] = account;
            return token;
        }

        private int AddPost(string author, string message, string attachment)
        {
            lock (Posts)
            {
                Posts.Add((author + ": " + message + " " + attachment).TrimEnd());
                return _nextPostId++;
            }
        }

        private static void Reply(HttpListenerResponse response, int status, object body)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body, WriteOptions));
            response.StatusCode = status;
            response.ContentType = "application/json; charset=utf-8";
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private record Accounts(List<VkAccount> Vk, List<FbAccount> Facebook);

        private record VkAccount(string Login, int Id, string FirstName, string LastName);

        private record FbAccount(string Login, string Id, string Name);
    }
}
