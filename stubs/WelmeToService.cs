// Stand-in for the app's web service: it replaces the generated SOAP/web proxy class
// WelmeTo.Droid.WelmeToService.WelmeToService that the Android project called, and answers in
// process with the JSON replies the app reads (the shapes of WelmeTo/Deserialize.cs).
// Fixed data (partners, shops, products, offers, tips) is read from WelmeToServiceData.json next to
// this assembly. Mutable state is one JSON file <Personal>/WelmeToServer.json and photo files under
// <Personal>/server/ (on Linux <Personal> is $HOME/Documents, the app's data folder, unless
// StateFolder is set); the state is loaded on every call, so changing HOME between calls switches
// servers. While Unreachable is set, every call fails as a call to a server that cannot be reached.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelmeTo.Droid.WelmeToService
{
    public class WelmeToService
    {
        private const string NoUser = "Пользователь не найден";
        private const string NoPhoto = "Фотография не найдена";
        private const string NoProduct = "Товар не найден";
        private const string BadImage = "Некорректное изображение";

        /// <summary>
        /// The app calls from several threads; every call runs under this lock.
        /// </summary>
        private static readonly object _sync = new object();

        public string addNewDevice(string guid, string platform, string regId)
        {
            return CallUser(guid, true, (s, user) =>
            {
                if (!user.Devices.Any(d => d.RegId == regId && d.Platform == platform))
                {
                    user.Devices.Add(new DeviceRec { Platform = platform, RegId = regId });
                }
                return Ok();
            });
        }

        public string getAdvice()
        {
            var tips = (JArray)LoadData()["Tips"];
            return Ok(new[] { new { Text = (string)tips[Random.Shared.Next(tips.Count)] } });
        }

        public string registerNewUserByNetwork(string sotialId, string name)
        {
            return Call(true, s =>
            {
                var user = s.Users.FirstOrDefault(u => u.SotialId != null && u.SotialId == sotialId);
                var exists = user != null;
                if (!exists)
                {
                    user = NewUser(s, name);
                    user.SotialId = sotialId;
                }
                return Ok(new[] { new { Guid = user.Guid, UserExists = exists ? "true" : "false" } });
            });
        }

        public string registerNewUser(string phone, string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return Fail("Укажите имя");
            }
            if (phone == null || phone.Length != 10 || !phone.All(c => c >= '0' && c <= '9'))
            {
                return Fail("Номер телефона должен состоять из 10 цифр");
            }
            return Call(true, s =>
            {
                var user = s.Users.FirstOrDefault(u => u.Phone == phone);
                if (user == null)
                {
                    user = NewUser(s, name);
                    user.Phone = phone;
                }
                user.Password = Random.Shared.Next(10000).ToString("D4");
                // The password goes to the phone as an SMS.
                Stubs.Phone.Current?.Show("SMS на +7" + phone + ": ваш пароль " + user.Password);
                return Ok(new[] { new { Password = user.Password } });
            });
        }

        public string authorizeWithPhone(string phone, string password)
        {
            return Call(false, s =>
            {
                var user = s.Users.FirstOrDefault(u => u.Phone != null && u.Phone == phone);
                if (user == null)
                {
                    return Fail("Пользователь с таким номером не зарегистрирован");
                }
                if (string.IsNullOrEmpty(password) || password != user.Password)
                {
                    return Fail("Неверный пароль");
                }
                return Ok(new[] { new { Guid = user.Guid } });
            });
        }

        public string authorizeWithGuid(string guid)
        {
            return CallUser(guid, false, (s, user) => Ok());
        }

        public string addNewPhotos(string userGuid, string foto1, string foto2, decimal? partnerId, string photosGuid)
        {
            return CallUser(userGuid, true, (s, user) =>
            {
                var bytes1 = Decode(foto1);
                var bytes2 = Decode(foto2);
                if (bytes1 == null || bytes2 == null)
                {
                    return Fail(BadImage);
                }
                var pair = new PairRec
                {
                    OwnerGuid = user.Guid,
                    PhotosGuid = photosGuid,
                    PartnerId = partnerId,
                    FirstId = s.NextPhotoId++,
                    SecondId = s.NextPhotoId++
                };
                WriteServerFile(PhotoPath(pair.FirstId), bytes1);
                WriteServerFile(PhotoPath(pair.SecondId), bytes2);
                s.Pairs.Add(pair);
                return Ok(new[]
                {
                    new { Id = pair.FirstId, Path = PhotoPath(pair.FirstId) },
                    new { Id = pair.SecondId, Path = PhotoPath(pair.SecondId) }
                });
            });
        }

        public string getVotingResultByPhotoId(int firstPhotoId, int secondPhotoId)
        {
            return Call(false, s =>
            {
                var pair = FindPair(s, firstPhotoId, secondPhotoId);
                if (pair == null)
                {
                    return Fail(NoPhoto);
                }
                var first = pair.FirstId == firstPhotoId ? pair.FirstVotes : pair.SecondVotes;
                var total = pair.FirstVotes + pair.SecondVotes;
                var percent = total == 0 ? 50 : (int)Math.Round(100.0 * first / total, MidpointRounding.AwayFromZero);
                return Ok(new[] { new { FirstPhotoPercent = percent, SecondPhotoPercent = 100 - percent } });
            });
        }

        public string getActualPhotos(string guid)
        {
            return CallUser(guid, false, (s, user) =>
            {
                var pair = s.Pairs
                    .Where(p => p.OwnerGuid != user.Guid && !p.RatedBy.Contains(user.Guid))
                    .OrderBy(p => p.FirstId)
                    .FirstOrDefault();
                if (pair == null)
                {
                    return Fail("Нет новых образов для оценки");
                }
                var owner = s.Users.FirstOrDefault(u => u.Guid == pair.OwnerGuid);
                var description = owner?.Name ?? "";
                return Ok(new[]
                {
                    new { Id = pair.FirstId, Description = description, Path = PhotoPath(pair.FirstId) },
                    new { Id = pair.SecondId, Description = description, Path = PhotoPath(pair.SecondId) }
                });
            });
        }

        public string addNewVote(string guid, int firstFotoId, int secondFotoId, bool voitedFirst, bool voitedSecond)
        {
            return CallUser(guid, true, (s, user) =>
            {
                var pair = FindPair(s, firstFotoId, secondFotoId);
                if (pair == null)
                {
                    return Fail(NoPhoto);
                }
                var straight = pair.FirstId == firstFotoId;
                pair.FirstVotes += (straight ? voitedFirst : voitedSecond) ? 1 : 0;
                pair.SecondVotes += (straight ? voitedSecond : voitedFirst) ? 1 : 0;
                MarkRated(pair, user);
                return Ok();
            });
        }

        public string getSpecialOffers(string guid, int photoId, int? shopId)
        {
            return CallUser(guid, false, (s, user) => FindPair(s, photoId) == null ? Fail(NoPhoto) : Ok(LoadData()["Offers"]));
        }

        public string getProductCart(string guid, int offerId)
        {
            return CallUser(guid, false, (s, user) =>
            {
                var offer = LoadData()["Offers"].FirstOrDefault(o => (int)o["OfferId"] == offerId);
                var product = offer == null ? null : FindProduct((int)offer["productId"]);
                if (product == null)
                {
                    return Fail("Предложение не найдено");
                }
                return Ok(new[] { ProductCart(product, user) });
            });
        }

        public string addNewPublication(string guid, decimal shopId, decimal photoId, string network)
        {
            return CallUser(guid, true, (s, user) =>
            {
                s.Publications.Add(new PublicationRec
                {
                    UserGuid = user.Guid,
                    ShopId = shopId,
                    PhotoId = photoId,
                    Network = network
                });
                return Ok();
            });
        }

        public string getPartners()
        {
            return Ok(LoadData()["Partners"]);
        }

        public string isFollower(string guid)
        {
            return CallUser(guid, false, (s, user) => Ok(new[] { new { Followed = user.Followed } }));
        }

        public string newFollower(string guid)
        {
            return CallUser(guid, true, (s, user) =>
            {
                user.Followed = true;
                return Ok();
            });
        }

        public string addNewComplain(string guid, decimal photoId)
        {
            return CallUser(guid, true, (s, user) =>
            {
                var pair = FindPair(s, (int)photoId);
                if (pair == null)
                {
                    return Fail(NoPhoto);
                }
                s.Complaints.Add(new ComplaintRec { UserGuid = user.Guid, PhotoId = (int)photoId });
                MarkRated(pair, user);
                return Ok(new[] { new { Message = "Жалоба отправлена" } });
            });
        }

        public string addNewFigure(string guid, decimal? shopId, decimal photoId, int voteResult)
        {
            return CallUser(guid, true, (s, user) =>
            {
                var id = (int)photoId;
                if (FindPair(s, id) == null)
                {
                    return Fail(NoPhoto);
                }
                user.Figures.RemoveAll(f => f.PhotoId == id);
                user.Figures.Add(new FigureRec { PhotoId = id, ShopId = shopId, Vote = voteResult });
                return Ok();
            });
        }

        public string getFigures(string guid)
        {
            return CallUser(guid, false, (s, user) => Ok(user.Figures.Select(f => new
            {
                Id = f.PhotoId,
                FilePath = PhotoPath(f.PhotoId),
                Vote = f.Vote
            })));
        }

        public string getNearestShop(double latitude, double longitude, int partnerId)
        {
            Func<JObject, double> distance = shop =>
                DistanceKm(latitude, longitude, (double)shop["Latitude"], (double)shop["Longitude"]);
            var nearest = LoadData()["Shops"].Cast<JObject>()
                .Where(shop => (int)shop["PartnerId"] == partnerId)
                .OrderBy(distance)
                .FirstOrDefault();
            if (nearest == null)
            {
                return Fail("Партнер не найден");
            }
            nearest["Distantion"] = Math.Round(distance(nearest), 1);
            nearest["Latitude"] = ((double)nearest["Latitude"]).ToString(CultureInfo.InvariantCulture);
            nearest["Longitude"] = ((double)nearest["Longitude"]).ToString(CultureInfo.InvariantCulture);
            nearest.Remove("PartnerId");
            return Ok(new[] { nearest });
        }

        public string setUserProfile(string guid, string name, string secondName, DateTime birthday, string email,
            string closesSize, string braSize, string pantsSize)
        {
            return CallUser(guid, true, (s, user) =>
            {
                user.Name = name;
                user.SecondName = secondName;
                user.Birthday = DateTime.SpecifyKind(birthday.Date, DateTimeKind.Unspecified);
                user.Email = email;
                user.ClosesSize = closesSize;
                user.BraSize = braSize;
                user.PantsSize = pantsSize;
                return Ok();
            });
        }

        public string setUserPhoto(string guid, string photo)
        {
            return CallUser(guid, true, (s, user) =>
            {
                var bytes = Decode(photo);
                if (bytes == null)
                {
                    return Fail(BadImage);
                }
                user.AvatarPath = "avatars/" + user.Guid + ".jpg";
                WriteServerFile(user.AvatarPath, bytes);
                return Ok();
            });
        }

        public string addProductToFavorites(string guid, int id)
        {
            return CallUser(guid, true, (s, user) =>
            {
                if (FindProduct(id) == null)
                {
                    return Fail(NoProduct);
                }
                if (!user.Favorites.Contains(id))
                {
                    user.Favorites.Add(id);
                }
                return Ok();
            });
        }

        public string deleteFigure(string guid, int id)
        {
            return CallUser(guid, true, (s, user) =>
            {
                user.Figures.RemoveAll(f => f.PhotoId == id);
                return Ok();
            });
        }

        public string deleteProductFromFavorites(string guid, int id)
        {
            return CallUser(guid, true, (s, user) =>
            {
                user.Favorites.Remove(id);
                return Ok();
            });
        }

        public string getFavoriteProducts(string guid)
        {
            return CallUser(guid, false, (s, user) =>
            {
                return Ok(user.Favorites.Select(FindProduct).Where(p => p != null).Select(p => ProductCart(p, user)));
            });
        }

        public string getProductCartByProductId(string guid, int productId)
        {
            return CallUser(guid, false, (s, user) =>
            {
                var product = FindProduct(productId);
                return product == null ? Fail(NoProduct) : Ok(new[] { ProductCart(product, user) });
            });
        }

        public string getProductsCatalog(string guid)
        {
            return CallUser(guid, false, (s, user) => Reply(true, null, LoadData()["Products"].Select(p => new
            {
                path = (string)p["Path"],
                title = (string)p["Title"],
                price = (decimal)p["Price"],
                productId = (int)p["productId"],
                inFavorites = user.Favorites.Contains((int)p["productId"])
            }), "data"));
        }

        public string getUserProfile(string guid)
        {
            return CallUser(guid, false, (s, user) => Reply(true, null, new[]
            {
                new
                {
                    name = user.Name,
                    secondNmae = user.SecondName,
                    birthday = user.Birthday,
                    closesSize = user.ClosesSize,
                    braSize = user.BraSize,
                    pantsSize = user.PantsSize
                }
            }, "data"));
        }

        /// <summary>
        /// Loads the state, runs the body under the lock and saves the state when the call changes it.
        /// </summary>
        private static string Call(bool changes, Func<State, string> body)
        {
            lock (_sync)
            {
                var state = LoadState();
                var reply = body(state);
                if (changes)
                {
                    SaveState(state);
                }
                return reply;
            }
        }

        private static string CallUser(string guid, bool changes, Func<State, UserRec, string> body)
        {
            return Call(changes, s =>
            {
                var user = s.Users.FirstOrDefault(u => u.Guid == guid);
                return user == null ? Fail(NoUser) : body(s, user);
            });
        }

        private static string Ok(object data = null)
        {
            return Reply(true, null, data);
        }

        private static string Fail(string reason)
        {
            return Reply(false, reason, null);
        }

        private static string Reply(bool success, string reason, object data, string dataName = "Data")
        {
            var reply = new Dictionary<string, object>
            {
                ["Success"] = success,
                ["ErrorReason"] = reason,
                [dataName] = data ?? new object[0]
            };
            return JsonConvert.SerializeObject(reply);
        }

        private static UserRec NewUser(State state, string name)
        {
            var user = new UserRec { Guid = Guid.NewGuid().ToString(), Name = name };
            state.Users.Add(user);
            return user;
        }

        private static PairRec FindPair(State state, int photoId)
        {
            return state.Pairs.FirstOrDefault(p => p.FirstId == photoId || p.SecondId == photoId);
        }

        private static PairRec FindPair(State state, int firstId, int secondId)
        {
            return state.Pairs.FirstOrDefault(p => (p.FirstId == firstId && p.SecondId == secondId)
                || (p.FirstId == secondId && p.SecondId == firstId));
        }

        private static void MarkRated(PairRec pair, UserRec user)
        {
            if (!pair.RatedBy.Contains(user.Guid))
            {
                pair.RatedBy.Add(user.Guid);
            }
        }

        /// <summary>
        /// Products in the data file already carry the reply names of DeserializeProductCartData.
        /// </summary>
        private static JToken ProductCart(JToken product, UserRec user)
        {
            product["inFavorites"] = user.Favorites.Contains((int)product["productId"]);
            return product;
        }

        private static JToken FindProduct(int productId)
        {
            return LoadData()["Products"].FirstOrDefault(p => (int)p["productId"] == productId);
        }

        private static string PhotoPath(int id)
        {
            return "photos/" + id + ".jpg";
        }

        /// <summary>
        /// Great-circle (haversine) distance in kilometres.
        /// </summary>
        private static double DistanceKm(double lat1, double lon1, double lat2, double lon2)
        {
            const double toRad = Math.PI / 180;
            var dLat = (lat2 - lat1) * toRad;
            var dLon = (lon2 - lon1) * toRad;
            var a = Math.Pow(Math.Sin(dLat / 2), 2)
                + Math.Cos(lat1 * toRad) * Math.Cos(lat2 * toRad) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 2 * 6371 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        private static byte[] Decode(string base64)
        {
            if (string.IsNullOrEmpty(base64))
            {
                return null;
            }
            try
            {
                return Convert.FromBase64String(base64);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// On Linux .NET maps Personal to $HOME/Documents and returns "" while that folder does not
        /// exist, so the check is skipped here and the folder is created on the first write.
        /// </summary>
        private static string Personal()
        {
            return StateFolder ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify);
        }

        /// <summary>
        /// Where the server keeps its state when it is not the app's data folder: the start sets it
        /// so that the phones it starts share one server.
        /// </summary>
        public static string StateFolder { get; set; }

        /// <summary>
        /// While set (by a test's own call), every call fails as a call to a server that cannot be
        /// reached does.
        /// </summary>
        public static bool Unreachable { get; set; }

        private static void CheckReachable()
        {
            if (Unreachable)
            {
                throw new System.Net.WebException("Сервер недоступен", System.Net.WebExceptionStatus.ConnectFailure);
            }
        }

        private static void WriteServerFile(string relativePath, byte[] bytes)
        {
            var path = Path.Combine(Personal(), "server", relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }

        private static State LoadState()
        {
            CheckReachable();
            var path = Path.Combine(Personal(), "WelmeToServer.json");
            return File.Exists(path) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(path)) ?? new State() : new State();
        }

        private static void SaveState(State state)
        {
            var path = Path.Combine(Personal(), "WelmeToServer.json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(state, Formatting.Indented));
        }

        /// <summary>
        /// Fixed data; Partners and Offers already carry the reply names and are sent as they are.
        /// </summary>
        private static JObject LoadData()
        {
            CheckReachable();
            var path = Path.Combine(AppContext.BaseDirectory, "WelmeToServiceData.json");
            return JObject.Parse(File.ReadAllText(path));
        }

        private class State
        {
            public int NextPhotoId { get; set; } = 1;
            public List<UserRec> Users { get; set; } = new List<UserRec>();
            public List<PairRec> Pairs { get; set; } = new List<PairRec>();
            public List<ComplaintRec> Complaints { get; set; } = new List<ComplaintRec>();
            public List<PublicationRec> Publications { get; set; } = new List<PublicationRec>();
        }

        private class UserRec
        {
            public string Guid { get; set; }
            public string Phone { get; set; }
            public string Password { get; set; }
            public string SotialId { get; set; }
            public string Name { get; set; }
            public string SecondName { get; set; }
            public DateTime Birthday { get; set; }
            public string Email { get; set; }
            public string ClosesSize { get; set; }
            public string BraSize { get; set; }
            public string PantsSize { get; set; }
            public string AvatarPath { get; set; }
            public bool Followed { get; set; }
            public List<DeviceRec> Devices { get; set; } = new List<DeviceRec>();
            public List<int> Favorites { get; set; } = new List<int>();
            public List<FigureRec> Figures { get; set; } = new List<FigureRec>();
        }

        private class DeviceRec
        {
            public string Platform { get; set; }
            public string RegId { get; set; }
        }

        /// <summary>
        /// Two photos uploaded together; votes are counted per photo of the pair.
        /// </summary>
        private class PairRec
        {
            public string OwnerGuid { get; set; }
            public string PhotosGuid { get; set; }
            public decimal? PartnerId { get; set; }
            public int FirstId { get; set; }
            public int SecondId { get; set; }
            public int FirstVotes { get; set; }
            public int SecondVotes { get; set; }
            public List<string> RatedBy { get; set; } = new List<string>();
        }

        private class FigureRec
        {
            public int PhotoId { get; set; }
            public decimal? ShopId { get; set; }
            public int Vote { get; set; }
        }

        private class ComplaintRec
        {
            public string UserGuid { get; set; }
            public int PhotoId { get; set; }
        }

        private class PublicationRec
        {
            public string UserGuid { get; set; }
            public decimal ShopId { get; set; }
            public decimal PhotoId { get; set; }
            public string Network { get; set; }
        }
    }
}
