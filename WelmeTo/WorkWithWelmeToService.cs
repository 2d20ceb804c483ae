/*
 * Wraps calls to the platform web service obtained from the dependency service and turns its JSON
 * replies into app models. Most methods send one request, deserialize the reply and check its
 * Success flag. On success they map the data; otherwise they raise ErrorEvent with the server's
 * reason and return null, false, an empty string or the reply itself, depending on the method.
 * Some calls run on a worker task bounded by a cancellation token kept in a shared field, which
 * each timed call replaces. Error reports are sometimes marshalled to the main thread and
 * sometimes raised on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelmeTo.Pages;
using Xamarin.Forms;

namespace WelmeTo
{
    public class WorkWithWelmeToService
    {
        /// <summary>
        /// Resolved once, when the object is built. Only the first six request methods use this
        /// field; the rest resolve the service again on each call.
        /// </summary>
        private readonly IWelmeToService _service = DependencyService.Get<IWelmeToService>();
        /// <summary>
        /// Shared by the timed calls. Each one replaces it with a fresh source, so it refers to the
        /// last timed call started.
        /// </summary>
        private CancellationTokenSource _cancelToken;
        /// <summary>
        /// In milliseconds, so five seconds, for the timed calls. SendFotos creates its own source
        /// with a different value.
        /// </summary>
        private const int Timeout = 5000;

        /// <summary>
        /// Ошибка
        /// </summary>
        public event EventHandler ErrorEvent;

        /// <summary>
        /// The message is passed as the sender and the event arguments are null, so handlers must
        /// read the string from the sender parameter. The event runs on whatever thread calls this
        /// method.
        /// </summary>
        protected virtual void OnErrorEvent(string ex)
        {
            ErrorEvent?.Invoke(ex, null);
        }

        /// <summary>
        /// Returns the parsed profile only when the server reports success. A refusal raises
        /// ErrorEvent with the reason and returns null. A timeout, a failed task or an unreadable
        /// reply also yields null but raises nothing.
        /// </summary>
        public ProfileDeserialize GetUserProfile(string guid)
        {
            try
            {
                _cancelToken = new CancellationTokenSource(Timeout);
                
                // Written by the worker task and read only after Wait returns normally, since a
                // cancelled wait throws before the deserialize step.
                var responce = "";
                // After five seconds the token stops the task before it starts, or ends the wait
                // for a running call; the cancelled wait throws and the caller gets null.
                Task.Run(() => { responce = _service.GetUserProfile(guid); }, _cancelToken.Token).Wait(_cancelToken.Token);

                var myData = SotialLoginPage.Serializer.Deserialize<ProfileDeserialize>(responce);
                if (myData.Success)
                {
                    return myData;
                }
                OnErrorEvent(myData.ErrorReason);
                return null;
            }
            catch (AggregateException)
            {
                // An exception thrown by the service call reaches here wrapped by Wait in an
                // AggregateException. It is swallowed like any other failure, with no ErrorEvent.
                return null;
            }
            catch (Exception)
            {
                // Covers the cancelled wait, which throws OperationCanceledException, and any
                // error while deserializing or reading the reply.
                return null;
            }
        }

        /// <summary>
        /// Вызывается после получения гуида пользователя, чтобы нормально подрубить пуши
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public string AddNewDevice(string guid)
        {
            try
            {
                _cancelToken = new CancellationTokenSource(Timeout);

                var responce = "";
                Task.Run(() => { responce = _service.AddNewDevice(guid); }, _cancelToken.Token).Wait(_cancelToken.Token);

                var myData = SotialLoginPage.Serializer.Deserialize<AllMastHaveDeserialize>(responce);
                // The three outcomes can be told apart: the literal "Ok" on success, the server's
                // reason on refusal (after ErrorEvent is raised), and null on timeout or
                // exception.
                if (myData.Success)
                {
                    return "Ok";
                }
                OnErrorEvent(myData.ErrorReason);
                return myData.ErrorReason;
            }
            catch (AggregateException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike GetUserProfile, this returns the reply object whether or not Success is set, so
        /// the caller must check Success itself. Null means the request failed or timed out.
        /// </summary>
        public AllMastHaveDeserialize SetUserProfile(string guid, string name, string secondName, DateTime birthday,
            string email, string closesSize, string braSize, string pantsSize)
        {
            try
            {
                _cancelToken = new CancellationTokenSource(Timeout);

                var responce = "";
                Task.Run(
                    () =>
                    {
                        responce = _service.SetUserProfile(guid, name, secondName, birthday, email, closesSize, braSize,
                            pantsSize);
                    }, _cancelToken.Token).Wait(_cancelToken.Token);

                var myData = SotialLoginPage.Serializer.Deserialize<AllMastHaveDeserialize>(responce);

                if (myData.Success)
                {
                    return myData;
                }
                OnErrorEvent(myData.ErrorReason);
                return myData;
            }
            catch (AggregateException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same contract as SetUserProfile: the reply is returned even when Success is false, after
        /// ErrorEvent is raised, and null means timeout or exception.
        /// </summary>
        public AllMastHaveDeserialize SetUserPhoto(string guid, string photo)
        {
            try
            {
                _cancelToken = new CancellationTokenSource(Timeout);

                var responce = "";
                Task.Run(() => { responce = _service.SetUserPhoto(guid, photo); }, _cancelToken.Token).Wait(_cancelToken.Token);

                var myData = SotialLoginPage.Serializer.Deserialize<AllMastHaveDeserialize>(responce);

                if (myData.Success)
                {
                    return myData;
                }
                OnErrorEvent(myData.ErrorReason);
                return myData;
            }
            catch (AggregateException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Changes only the server-side list. The local favourites store filled by
        /// GetFavoriteProducts is not touched here.
        /// </summary>
        public AllMastHaveDeserialize AddProductToFavorites(string guid, int prodId)
        {
            try
            {
                _cancelToken = new CancellationTokenSource(Timeout);

                var responce = "";
                Task.Run(() => { responce = _service.AddProductToFavorites(guid, prodId); }, _cancelToken.Token).Wait(_cancelToken.Token);

                var myData = SotialLoginPage.Serializer.Deserialize<AllMastHaveDeserialize>(responce);

                if (myData.Success)
                {
                    return myData;
                }
                OnErrorEvent(myData.ErrorReason);
                return myData;
            }
            catch (AggregateException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same return rules as AddProductToFavorites, and the local favourites store is likewise
        /// left unchanged.
        /// </summary>
        public AllMastHaveDeserialize DeleteProductFromFavorites(string guid, int prodId)
        {
            try
            {
                _cancelToken = new CancellationTokenSource(Timeout);

                var responce = "";
                Task.Run(() => { responce = _service.DeleteProductFromFavorites(guid, prodId); }, _cancelToken.Token).Wait(_cancelToken.Token);

                var myData = SotialLoginPage.Serializer.Deserialize<AllMastHaveDeserialize>(responce);

                if (myData.Success)
                {
                    return myData;
                }
                OnErrorEvent(myData.ErrorReason);
                return myData;
            }
            catch (AggregateException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns nothing. Results go into App.ProductRepository, and failures are reported only
        /// through ErrorEvent.
        /// </summary>
        public void GetFavoriteProducts(string guid)
        {
            try
            {
                _cancelToken = new CancellationTokenSource(Timeout);
                var responce = "";
                Task.Run(() => { responce = DependencyService.Get<IWelmeToService>().GetFavoriteProducts(guid); }, _cancelToken.Token).Wait(_cancelToken.Token);

                var myData = SotialLoginPage.Serializer.Deserialize<DeserializeProductCart>(responce);

                if (myData.Success)
                {
                    // Each favourite from the server is stored as a local favourite row.
                    foreach (var product in myData.Data)
                    {
                        // Every row is passed with Id 0, so whether a repeated call adds new rows
                        // or updates existing ones depends on how SaveItem treats a zero Id. The
                        // photo path is made absolute and the product id is cast to int.
                        App.ProductRepository.SaveItem(new FavoriteProduct
                        {
                            Id = 0,
                            ServerId = (int) product.productId,
                            ImageSourceUrl = CreatePhotoPaht(product.Path),
                            Title = product.Title,
                            Price = product.Price,
                            Description = product.Description
                        });
                    }
                }
                else
                {
                    OnErrorEvent(myData.ErrorReason);
                }
            }
            catch (Exception ex)
            {
                // Unlike the methods above, timeouts and exceptions here are reported through
                // ErrorEvent, with the full exception text.
                OnErrorEvent(ex.ToString());
            }
        }


        // получение подробной информации о картинке товара от выбранного магазина
        // два параметра id и foto Id
        public Product GetProductCartByProductId(string guid, int productId)
        {
            // This call has no timeout: the service runs on the caller's thread. It returns a
            // product built from the first data row only. An empty list or a refusal (after
            // ErrorEvent) gives null, and any exception also gives null with nothing reported.
            try
            {
                var myData =
                    SotialLoginPage.Serializer.Deserialize<DeserializeProductCart>(
                        DependencyService.Get<IWelmeToService>().GetProductCartByProductId(guid, productId));

                if (myData.Success)
                {
                    if (myData.Data.Count > 0)
                    {
                        // An empty or missing buy link is replaced by a fixed default link, and
                        // the relative photo path is made absolute before it becomes a Uri. If
                        // either Uri cannot be parsed, the exception is caught and null is
                        // returned. Rows after the first are ignored.
                        return new Product
                        {
                            ServerId = (int) myData.Data[0].productId,
                            Article = myData.Data[0].article,
                            Price = myData.Data[0].Price,
                            Title = myData.Data[0].Title,
                            Path = new Uri(CreatePhotoPaht(myData.Data[0].Path)),
                            Description = myData.Data[0].Description,
                            Care = myData.Data[0].care,
                            Composition = myData.Data[0].composition,
                            BuyLink = new Uri(string.IsNullOrEmpty(myData.Data[0].buyLink) ? "http://store.example/" : myData.Data[0].buyLink),
                            Series = myData.Data[0].series,
                            Weight = myData.Data[0].weight,
                            InFavorite = myData.Data[0].inFavorites
                        };
                    }
                    return null;
                }
                OnErrorEvent(myData.ErrorReason);
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Удаление закладки
        /// </summary>
        /// <returns></returns>
        public AllMastHaveDeserialize DeleteFigure(string guid, int id)
        {
            // Returns the reply whether or not Success is set, so callers check Success
            // themselves. Null appears only when an exception was thrown, and that case is not
            // reported.
            try
            {
                var deleteFigure = SotialLoginPage.Serializer.Deserialize<AllMastHaveDeserialize>(DependencyService.Get<IWelmeToService>().DeleteFigure(guid, id));

                if (deleteFigure.Success)
                {
                    return deleteFigure;
                }
                OnErrorEvent(deleteFigure.ErrorReason);
                return deleteFigure;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Получение каталога
        /// </summary>
        /// <returns></returns>
        public List<DeserializeCatalogData> GetProductsCatalog(string guid)
        {
            // Uses Serializer rather than SotialLoginPage.Serializer. A refusal is reported on the
            // main thread, and null is returned both then and on exceptions.
            try
            {
                var getStr = DependencyService.Get<IWelmeToService>().GetProductsCatalog(guid);
                var result = Serializer.Deserialize<DeserialiseCatalog>(getStr);
                if (result.Success)
                {
                    return result.data;
                }
                // BeginInvokeOnMainThread queues the report and returns at once, so null reaches
                // the caller before any handler runs.
                Device.BeginInvokeOnMainThread(() => { OnErrorEvent(result.ErrorReason); });
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Server paths are relative; for example "img/a.jpg" becomes the server address followed by
        /// "img/a.jpg". No slash is trimmed, so a leading slash yields a double slash.
        /// </summary>
        private string CreatePhotoPaht(string pathFromServer)
        {
            return SettingProject.ServerAddress + pathFromServer;
        }

        public string GetAdvice()
        {
            // Success is not consulted. The text of the first advice row is returned. Any failure,
            // including an empty or missing data list, is reported through ErrorEvent and becomes
            // the string "0".
            try
            {
                var getStr = DependencyService.Get<IWelmeToService>().GetAdvice();
                var result = SotialLoginPage.Serializer.Deserialize<DeserializeAdvice>(getStr);
                return result.Data[0].Text;
            }
            catch (Exception ex)
            {
                OnErrorEvent(ex.ToString());
                return "0";
            }
        }

        /// <summary>
        /// Авторизация через соцсети
        /// </summary>
        public async Task<string> SotialAuthorization(string name, string sotialId, string sotialType)
        {
            // The social id is sent with the network type in front. For example, type "A" and id
            // "42" become "A42", so the server receives one combined key.
            try
            {
                // The call runs off the caller's thread, so the UI is not held while it waits.
                var strReturned = await Task.Run(() => DependencyService.Get<IWelmeToService>()
                    .SotialAuthorization(name, sotialType + sotialId));
                // A successful reply yields the guid from the first data row. A refusal is
                // reported on the main thread, while the catch below reports on the current
                // thread.
                var result = Serializer.Deserialize<DeserializeSotialAuth>(strReturned);
                if (result.Success)
                {
                    return result.Data[0].Guid;
                }
                Device.BeginInvokeOnMainThread(() => { OnErrorEvent(result.ErrorReason); });
                // An empty string, never null, means failure, whether the server refused or an
                // exception was thrown; both are reported.
                return "";
            }
            catch (Exception ex)
            {
                OnErrorEvent(ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// Регистрация нового пользователя
        /// </summary>
        /// <param name="phone">Телефон</param>
        /// <param name="name">Имя</param>
        /// <returns></returns>
        public string Registration(string phone, string name)
        {
            // Returns the password from the first data row on success. A refusal gives null and an
            // exception gives an empty string, so callers test for both null and empty as failure.
            // Both failure cases raise ErrorEvent.
            try
            {
                var strReturned = DependencyService.Get<IWelmeToService>().RegistrationNewUser(phone, name);
                var result = Serializer.Deserialize<DeserializeRegistration>(strReturned);
                if (result.Success)
                {
                    return result.Data[0].Password;
                }
                OnErrorEvent(result.ErrorReason);
                return null;
            }
            catch (Exception ex)
            {
                OnErrorEvent(ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// авторизация пользователя по его id телефонном.
        /// </summary>
        /// <param name="phone">Телефон</param>
        /// <param name="password">Пароль</param>
        /// <returns></returns>
        public async Task<string> AuthorizeWithPhone(string phone, string password)
        {
            // Nothing inside is awaited, so the body runs synchronously on the caller's thread and
            // the returned task is already complete when the method returns. Success yields the
            // first row's guid and failure an empty string.
            try
            {
                var strReturned = DependencyService.Get<IWelmeToService>().AuthorizeWithPhone(phone, password);
                var result = Serializer.Deserialize<DeserializeAuth>(strReturned);
                if (result.Success)
                {
                    return result.Data[0].Guid;
                }
                Device.BeginInvokeOnMainThread(() => { OnErrorEvent(result.ErrorReason); });
                return "";
            }
            catch (Exception ex)
            {
                OnErrorEvent(ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// Авторизация при неработающих сокетах
        /// </summary>
        /// <param name="userGuid"></param>
        /// <returns></returns>
        public bool AuthorizeWithGuid(string userGuid)
        {
            // Returns true only when the server reports success. A refusal is reported on the main
            // thread; an exception returns false without a report.
            try
            {
                var strReturned = DependencyService.Get<IWelmeToService>().AuthorizeWithGuid(userGuid);
                var result = Serializer.Deserialize<AllMastHaveDeserialize>(strReturned);
                if (!result.Success)
                {
                    Device.BeginInvokeOnMainThread(() => { OnErrorEvent(result.ErrorReason); });
                    return false;
                }
                // Always true here, because the false case returned above.
                return result.Success;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Проверка юзера на подписчика
        /// </summary>
        /// <returns></returns>
        public bool IsFollower()
        {
            // False can mean either that the user is not a follower or that the request failed.
            // Only a refusal raises ErrorEvent; an exception is silent.
            try
            {
                var strReturned = DependencyService.Get<IWelmeToService>().IsFollower();
                var result = Serializer.Deserialize<DeserializeFollowed>(strReturned);
                if (!result.Success)
                {
                    Device.BeginInvokeOnMainThread(() => { OnErrorEvent(result.ErrorReason); });
                    return false;
                }
                return result.Data[0].Followed;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Информирует сервер о том что юзер зарегистрировался в сист 
        /// </summary>
        /// <returns></returns>
        public bool NewFollower()
        {
            // Returns the server's Success flag. As in AuthorizeWithGuid, only a refusal is
            // reported and exceptions give false silently.
            try
            {
                var strReturned = DependencyService.Get<IWelmeToService>().NewFollower();
                var result = Serializer.Deserialize<AllMastHaveDeserialize>(strReturned);
                if (!result.Success)
                {
                    Device.BeginInvokeOnMainThread(() => { OnErrorEvent(result.ErrorReason); });
                    return false;
                }
                return result.Success;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Отправляет фотографии на сервер
        /// </summary>
        /// <returns></returns>
        public FotoIds SendFotos(string foto1, string foto2, decimal? partnerId, string photosGuid)
        {
            // The guid comes from UserInformation.UserGuid, not from a parameter, so it should be
            // set before this call.
            try
            {
                // Upload gets twenty seconds instead of the default because two photos are sent in
                // one request; after that the token ends the wait, as for the calls above.
                _cancelToken = new CancellationTokenSource(20000);
                var responce = "";
                Task.Run(() => { responce = DependencyService.Get<IWelmeToService>().SendFotos(UserInformation.UserGuid, foto1, foto2, partnerId, photosGuid); }, _cancelToken.Token).Wait(_cancelToken.Token);

                var result = Serializer.Deserialize<DeserializeSendFoto>(responce);
                // The reply must carry at least two rows: row 0 becomes the first photo and row 1
                // the second. Fewer rows throw inside the initializer, and the method returns
                // null. Setting the path properties also builds each Uri and image source through
                // the FotoIds setters.
                if (result.Success)
                {
                    return new FotoIds
                    {
                        FirstPhotoId = (int) result.Data[0].Id,
                        FirstPhotoPath = CreatePhotoPaht(result.Data[0].Path),
                        SecondPhotoId = (int) result.Data[1].Id,
                        SecondPhotoPath = CreatePhotoPaht(result.Data[1].Path)
                    };
                }
                Device.BeginInvokeOnMainThread(() => { OnErrorEvent(result.ErrorReason); });
                return null;
            }
            catch (Exception ex)
            {
                // Timeouts and exceptions return null without raising ErrorEvent.
                return null;
            }
        }

        /// <summary>
        /// Возвращает результат голосования
        /// </summary>
        /// <returns></returns>
        public VotingResult GetVotingResult(FotoIds fotoIds)
        {
            // The result is created before the try but is dropped on failure, where null is
            // returned instead.
            var result = new VotingResult();
            try
            {
                var strReturned = DependencyService.Get<IWelmeToService>().GetVotingResult(fotoIds.FirstPhotoId,
                    fotoIds.SecondPhotoId);
                // The reply's Success flag is not consulted. The two percentages of the first row
                // are copied, and any exception while reading them, such as a missing row, is
                // reported and gives null.
                var myData = Serializer.Deserialize<DeserializeVotingResult>(strReturned);

                result.VotingFirstFoto = myData.Data[0].FirstPhotoPercent;
                result.VotingSecondFoto = myData.Data[0].SecondPhotoPercent;
                return result;
            }
            catch (Exception ex)
            {
                OnErrorEvent(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Актуальные фотографии
        /// </summary>
        /// <returns></returns>
        public async Task<List<ActualPhotos>> GetActualPhotos()
        {
            // Nothing is awaited, so this runs synchronously and returns a completed task. On
            // success exactly two entries are built, from rows 0 and 1. Other rows are ignored,
            // and fewer than two rows throw and yield null.
            try
            {
                var actualPhotos = new List<ActualPhotos>();
                var strReturned = DependencyService.Get<IWelmeToService>().GetActualPhotos();
                var result = Serializer.Deserialize<DeserializeActualPhotos>(strReturned);

                if (result.Success)
                {
                    actualPhotos.Add(new ActualPhotos
                    {
                        Description = result.Data[0].Description,
                        Path = CreatePhotoPaht(result.Data[0].Path),
                        Id = result.Data[0].Id
                    });
                    actualPhotos.Add(new ActualPhotos
                    {
                        Description = result.Data[1].Description,
                        Path = CreatePhotoPaht(result.Data[1].Path),
                        Id = result.Data[1].Id
                    });
                    return actualPhotos;
                }
                Device.BeginInvokeOnMainThread(() => { OnErrorEvent(result.ErrorReason); });
                return null;
            }
            catch (Exception ex)
            {
                // Exceptions return null without raising ErrorEvent.
                return null;
            }
        }

        /// <summary>
        /// Жалоба
        /// </summary>
        /// <param name="photoId"></param>
        /// <returns></returns>
        public string AddNewComplain(decimal photoId)
        {
            // Returns the server's message from the first row. A refusal or an exception gives
            // null, and both are reported through ErrorEvent on the current thread.
            try
            {
                var strReturned = DependencyService.Get<IWelmeToService>().AddNewComplain(photoId);
                var result = Serializer.Deserialize<DeserializeComplain>(strReturned);
                if (!result.Success)
                {
                    OnErrorEvent(result.ErrorReason);
                    return null;
                }
                return result.Data[0].Message;
            }
            catch (Exception ex)
            {
                OnErrorEvent(ex.ToString());
                return null;
            }

        }

        /// <summary>
        /// Отправка голосов за фотографию
        /// </summary>
        /// <param name="firstFotoId"></param>
        /// <param name="secondFotoId"></param>
        /// <param name="voitedFirst"></param>
        /// <param name="voitedSecond"></param>
        /// <returns></returns>
        public bool AddNewVote(int firstFotoId, int secondFotoId, bool voitedFirst, bool voitedSecond)
        {
            // Returns the Success flag as it is. A refusal is not reported; only exceptions raise
            // ErrorEvent.
            try
            {
                var strReturned = DependencyService.Get<IWelmeToService>().AddNewVote(firstFotoId, secondFotoId, voitedFirst,
                    voitedSecond);
                var result = Serializer.Deserialize<AllMastHaveDeserialize>(strReturned);
                return result.Success;
            }
            catch (Exception ex)
            {
                OnErrorEvent(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Возвращает спецпредложения магазинов
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="photoId"></param>
        /// <param name="shopId"></param>
        /// <returns></returns>
        public List<SpecialOffer> GetSpecialOffers(string guid, int photoId, int? shopId)
        {
            // Maps each data row, in server order, to a SpecialOffer. The path is passed on as
            // received, not joined with the server address as elsewhere in this class. An empty
            // data list gives an empty list; null means a refusal or an exception.
            try
            {
                var specialOffersList = new List<SpecialOffer>();

                var strReturned = DependencyService.Get<IWelmeToService>().GetSpecialOffers(guid, photoId, shopId);
                var result = Serializer.Deserialize<DeserializeSpecialOffers>(strReturned);

                if (result.Success)
                {
                    specialOffersList.AddRange(result.Data.Select(item => new SpecialOffer(item.OfferId, item.Path, item.Title){ProductId = item.productId, Price = item.price}));
                    return specialOffersList;
                }
                Device.BeginInvokeOnMainThread(() => { OnErrorEvent(result.ErrorReason); });
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// получение подробной информации о картинке товара
        /// на вход принимает id(не partyPromtionId)
        /// </summary>
        /// <param name="offerId"></param>
        /// <returns></returns>
        public Product GetProductCart(int offerId)
        {
            // Same mapping as GetProductCartByProductId, keyed by offerId and without a guid.
            // Unlike that method, exceptions here are reported through ErrorEvent before null is
            // returned.
            try
            {
                var myData =
                    Serializer.Deserialize<DeserializeProductCart>(
                        DependencyService.Get<IWelmeToService>().GetProductCart(offerId));

                if (myData.Success)
                {
                    if (myData.Data.Count > 0)
                    {
                        return new Product
                        {
                            ServerId = (int) myData.Data[0].productId,
                            Article = myData.Data[0].article,
                            Price = myData.Data[0].Price,
                            Title = myData.Data[0].Title,
                            Path = new Uri(CreatePhotoPaht(myData.Data[0].Path)),
                            Description = myData.Data[0].Description,
                            Care = myData.Data[0].care,
                            Composition = myData.Data[0].composition,
                            BuyLink = new Uri(string.IsNullOrEmpty(myData.Data[0].buyLink) ? "http://store.example/" : myData.Data[0].buyLink),
                            Series = myData.Data[0].series,
                            Weight = myData.Data[0].weight,
                            InFavorite = myData.Data[0].inFavorites
                        };
                    }
                    return null;
                }
                OnErrorEvent(myData.ErrorReason);
                return null;
            }
            catch (Exception ex)
            {
                OnErrorEvent(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Добавить публикацию
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="photoId"></param>
        /// <param name="network"></param>
        /// <returns></returns>
        public bool AddNewPublication(decimal? shopId, decimal? photoId, string network)
        {
            try
            {
                // When either id is null or zero, no request is sent and the method returns true;
                // for example, shopId 5 with photoId 0 skips the call. Only when both ids are set
                // and non-zero does the server's Success decide the result.
                if (photoId != null && shopId != null && shopId != 0 && photoId != 0)
                {
                    var result =
                        Serializer.Deserialize<AllMastHaveDeserialize>(
                            DependencyService.Get<IWelmeToService>()
                                .AddNewPublication(shopId.Value, photoId.Value, network));

                    if (result.Success)
                    {
                        return true;
                    }
                    OnErrorEvent(result.ErrorReason);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                OnErrorEvent(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Показывет партнеров
        /// </summary>
        /// <returns></returns>
        public List<Partner> GetPartners()
        {
            try
            {
                // Builds one Partner per data row, in server order, converting the id with
                // Convert.ToInt32 and making the file path absolute. A value that does not convert
                // throws, and the whole list is lost in favour of null.
                var result = Serializer.Deserialize<DeserializePartners>(DependencyService.Get<IWelmeToService>().GetPartners());
                if (result.Success)
                {
                    var listpartners = new List<Partner>();
                    foreach (var partner in result.Data)
                    {
                        var newPartner = new Partner
                        {
                            Id = Convert.ToInt32(partner.Id),
                            Path = CreatePhotoPaht(partner.FilePath),
                            Name = partner.Name
                        };
                        listpartners.Add(newPartner);
                    }
                    return listpartners;
                }
                OnErrorEvent(result.ErrorReason);
                return null;
            }
            catch (Exception ex)
            {
                OnErrorEvent(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Возвращает информацию о ближайшем магазине
        /// </summary>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <returns></returns>
        public Shop GetNearestShop(double latitude, double longitude, int partnerId)
        {
            var shopInformation = new Shop();
            try
            {
                var result =
                    Serializer.Deserialize<DeserializeShop>(
                        DependencyService.Get<IWelmeToService>().GetNearestShop(latitude, longitude, partnerId));
                if (result.Success)
                {
                    shopInformation.Address = result.Data[0].Address;
                    shopInformation.CloseTime = result.Data[0].CloseTime;
                    shopInformation.Description = result.Data[0].Description;
                    shopInformation.Id = Convert.ToInt32(result.Data[0].Id);
                    shopInformation.Latitude = Convert.ToDouble(result.Data[0].Latitude);
                    shopInformation.Longitude = Convert.ToDouble(result.Data[0].Longitude);
                    shopInformation.OpenTime = result.Data[0].OpenTime;
                    shopInformation.Site = result.Data[0].Site;
                    shopInformation.Title = result.Data[0].Title;
                    shopInformation.Distantion = result.Data[0].Distantion;
                    shopInformation.Way = result.Data[0].Way;
                    return shopInformation;
                }
                OnErrorEvent(result.ErrorReason);
                return null;
            }
            catch (Exception ex)
            {
                OnErrorEvent(ex.ToString());
                return null;
            }
        }


        // отправка закладки на сервер
        public bool AddNewFigure(decimal? shopId, decimal photoId, int voteResult)
        {
            try
            {
                // shopId may be null and is passed on as it is. The method returns true only when
                // the server reports success.
                var result =
                    Serializer.Deserialize<AllMastHaveDeserialize>(
                        DependencyService.Get<IWelmeToService>().AddNewFigure(shopId, photoId, voteResult));
                if (result.Success)
                {
                    return true;
                }
                OnErrorEvent(result.ErrorReason);
                return false;
            }
            catch (Exception ex)
            {
                OnErrorEvent(ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Получение закладок
        /// </summary>
        /// <returns></returns>
        public CollectionOfFigure GetFigures()
        {
            // The collection is created before the request but returned only on success. Each row
            // becomes a Figure holding an image source built from the absolute file path, plus the
            // row's vote value.
            var figureList = new CollectionOfFigure();
            try
            {
                var result =
                    Serializer.Deserialize<DeserializeFigures>(
                        DependencyService.Get<IWelmeToService>().GetFigures());
                if (result.Success)
                {
                    foreach (var figure in result.Data)
                    {
                        // A path that does not form a valid absolute Uri throws here, and the
                        // whole call returns null, even if earlier rows were already added.
                        var newFigure = new Figure(ImageSource.FromUri(new Uri(CreatePhotoPaht(figure.FilePath))),
                            figure.Vote) {Id = (int) figure.Id};
                        figureList.CollectionFigure.Add(newFigure);
                    }
                    return figureList;
                }
                OnErrorEvent(result.ErrorReason);
                return null;
            }
            catch (Exception ex)
            {
                OnErrorEvent(ex.ToString());
                return null;
            }
        }
    }

    /// <summary>
    /// Holds the ids of the two uploaded photos and, through the write-only path properties, their
    /// Uris and image sources. Assigning a path sets both in one step.
    /// </summary>
    public class FotoIds
    {
        public int FirstPhotoId;
        public Uri FirstPhotoUri;
        public int SecondPhotoId;
        public Uri SecondPhotoUri;
        /// <summary>
        /// new Uri requires an absolute address, which CreatePhotoPaht supplies. A relative string
        /// here would throw UriFormatException.
        /// </summary>
        public string FirstPhotoPath { set { FirstPhotoUri = new Uri(value); ImageSourceFirst = ImageSource.FromUri(FirstPhotoUri); } }
        public string SecondPhotoPath { set { SecondPhotoUri = new Uri(value); ImageSourceSecond = ImageSource.FromUri(new Uri(value)); } }

        public ImageSource ImageSourceFirst;
        public ImageSource ImageSourceSecond;
    }

    /// <summary>
    /// Holds the two percentages copied by GetVotingResult.
    /// </summary>
    public class VotingResult
    {
        public int VotingFirstFoto;
        public int VotingSecondFoto;
        /// <summary>
        /// A tie counts as a win for the first image: 50 and 50 gives true, while 40 and 60 gives
        /// false.
        /// </summary>
        public bool IsFirstImageVin { get { return VotingFirstFoto >= VotingSecondFoto; } }
    }
}
