/*
 * Gives Xamarin.Forms shared code an Android implementation of IWelmeToService: the assembly-level
 * Dependency attribute registers this class so DependencyService can hand it out for that
 * interface. Every method forwards to one WelmeToService.WelmeToService proxy and returns that
 * call's string result unchanged, without parsing it or catching errors. Some methods take the
 * user guid as an argument. Others read the static UserInformation.UserGuid at call time, so they
 * use whatever value it holds when called. AddNewDevice likewise reads GcmService.RegistrationId
 * only when it is called.
 */
using System;
using WelmeTo.Droid.WelmeToService;

[assembly: Xamarin.Forms.Dependency(typeof(WelmeTo.Droid.WorkWithWelmeToService))]

namespace WelmeTo.Droid
{
    public class WorkWithWelmeToService : IWelmeToService
    {
        /// <summary>
        /// Created in the constructor and never replaced, so every call on one instance of this
        /// class goes through the same proxy object.
        /// </summary>
        private WelmeToService.WelmeToService service;
        public WorkWithWelmeToService()
        {
            Initialize();
        }

        /// <summary>
        /// Kept apart from the constructor, but the constructor is the only caller shown, so the
        /// proxy exists before any public method runs.
        /// </summary>
        private void Initialize()
        {
            service = new WelmeToService.WelmeToService();
        }

        public string AddNewDevice(string guid)
        {
            // The platform string is fixed to "Android". The registration id is read now, so if it
            // has not been set yet, the service receives whatever GcmService.RegistrationId holds
            // at this moment.
            return service.addNewDevice(guid, "Android", GcmService.RegistrationId);
        }

        public string GetAdvice()
        {
            return service.getAdvice();
        }

        public string SotialAuthorization(string name, string sotialId)
        {
            // The service expects the network id first and the name second, which is the reverse
            // of this method's parameter order. Keep that order if either signature changes.
            return service.registerNewUserByNetwork(sotialId, name);
        }

        public string RegistrationNewUser(string phone, string name)
        {
            return service.registerNewUser(phone, name);
        }

        public string AuthorizeWithPhone(string phone, string password)
        {
            return service.authorizeWithPhone(phone, password);
        }

        public string AuthorizeWithGuid(string userGuid)
        {
            return service.authorizeWithGuid(userGuid);
        }
 
        public string SendFotos(string userGuid, string foto1, string foto2, decimal? partnerId, string photosGuid)
        {
            return service.addNewPhotos(userGuid, foto1, foto2, partnerId, photosGuid);
        }

        public string GetVotingResult(int firstPhotoId, int secondPhotoId)
        {
            return service.getVotingResultByPhotoId(firstPhotoId, secondPhotoId);
        }

        public string GetActualPhotos()
        {
            // No guid parameter: the current value of UserInformation.UserGuid is sent.
            return service.getActualPhotos(UserInformation.UserGuid);
        }

        public string AddNewVote(int firstFotoId, int secondFotoId, bool voitedFirst, bool voitedSecond)
        {
            return service.addNewVote(UserInformation.UserGuid, firstFotoId, secondFotoId, voitedFirst, voitedSecond);
        }

        /// <summary>
        /// Unlike GetProductCart, the caller supplies the guid. A null shopId is passed through as
        /// is.
        /// </summary>
        public string GetSpecialOffers(string guid, int photoId, int? shopId)
        {
            return service.getSpecialOffers(guid, photoId, shopId);
        }

        public string GetProductCart(int offerId)
        {
            return service.getProductCart(UserInformation.UserGuid, offerId);
        }

        public string AddNewPublication(decimal shopId, decimal photoId, string network)
        {
            return service.addNewPublication(UserInformation.UserGuid, shopId, photoId, network);
        }

        public string GetPartners()
        {
            return service.getPartners();
        }

        public string IsFollower()
        {
            return service.isFollower(UserInformation.UserGuid);
        }

        public string NewFollower()
        {
            return service.newFollower(UserInformation.UserGuid);
        }

        public string AddNewComplain(decimal photoId)
        {
            return service.addNewComplain(UserInformation.UserGuid, photoId);
        }

        public string AddNewFigure(decimal? shopId, decimal photoId, int voteResult)
        {
            return service.addNewFigure(UserInformation.UserGuid, shopId, photoId, voteResult);
        }

        public string GetFigures()
        {
            return service.getFigures(UserInformation.UserGuid);
        }

        /// <summary>
        /// Coordinates and partner id go to the service unchanged, with no range check here.
        /// </summary>
        public string GetNearestShop(double latitude, double longitude, int partnerId)
        {
            return service.getNearestShop(latitude, longitude, partnerId);
        }

        public string SetUserProfile(string guid, string name, string secondName, DateTime birthday, string email,
            string closesSize,
            string braSize, string pantsSize)
        {
            // Every profile field, including birthday, is forwarded in the same order as this
            // method's parameters.
            return service.setUserProfile(guid, name, secondName, birthday, email, closesSize, braSize, pantsSize);
        }

        public string SetUserPhoto(string guid, string photo)
        {
            return service.setUserPhoto(guid, photo);
        }

        public string AddProductToFavorites(string guid, int id)
        {
            return service.addProductToFavorites(guid, id);
        }

        public string DeleteFigure(string guid, int id)
        {
            return service.deleteFigure(guid, id);
        }

        public string DeleteProductFromFavorites(string guid, int id)
        {
            return service.deleteProductFromFavorites(guid, id);
        }

        public string GetFavoriteProducts(string guid)
        {
            return service.getFavoriteProducts(guid);
        }

        public string GetProductCartByProductId(string guid, int productId)
        {
            return service.getProductCartByProductId(guid, productId);
        }

        public string GetProductsCatalog(string guid)
        {
            return service.getProductsCatalog(guid);
        }

        /// <summary>
        /// Returns the service's raw response, the same as every other wrapper in this class.
        /// </summary>
        public string GetUserProfile(string guid)
        {
            return service.getUserProfile(guid);
        }
    }
}
