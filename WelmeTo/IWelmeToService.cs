/*
 * Contract for the service calls covering device registration and social, phone and guid
 * authorization. It also covers photo upload and voting, offers and product cards, partners,
 * shops, figures, favorites and the user profile. Every method is synchronous and returns a
 * string, so callers must parse each response themselves.
 */
using System;
using Xamarin.Forms;

namespace WelmeTo
{
    public interface IWelmeToService
    {
        string AddNewDevice(string guid);
        string SotialAuthorization(string name, string sotialId);
        string RegistrationNewUser(string phone, string name);
        string AuthorizeWithPhone(string phone, string password);
        string AuthorizeWithGuid(string userGuid);
        /// <summary>
        /// Both photos are passed as strings, and partnerId may be null.
        /// </summary>
        string SendFotos(string userGuid, string foto1, string foto2, decimal? partnerId, string photosGuid);
        string GetVotingResult(int firstPhotoId, int secondPhotoId);
        string GetActualPhotos();
        string AddNewVote(int firstFotoId, int secondFotoId, bool voitedFirst, bool voitedSecond);
        string GetSpecialOffers(string guid, int photoId, int? shopId);
        string GetAdvice();
        string GetProductCart(int offerId);
        string AddNewPublication(decimal shopId, decimal photoId, string network);
        string GetPartners();
        string IsFollower();
        string NewFollower();
        string AddNewComplain(decimal photoId);
        /// <summary>
        /// shopId may be null, and voteResult is passed as a plain int.
        /// </summary>
        string AddNewFigure(decimal? shopId, decimal photoId, int voteResult);
        string GetFigures();
        string GetNearestShop(double latitude, double longitude, int partnerId);
        /// <summary>
        /// Birthday is a required DateTime, while every other profile field, including the three
        /// sizes, is a string.
        /// </summary>
        string SetUserProfile(string guid,
            string name,
            string secondName,
            DateTime birthday,
            string email,
            string closesSize,
            string braSize,
            string pantsSize);

        string SetUserPhoto(string guid, string photo);
        string AddProductToFavorites(string guid, int id);
        string DeleteProductFromFavorites(string guid, int id);
        string GetFavoriteProducts(string guid);
        string GetProductCartByProductId(string guid, int productId);
        string DeleteFigure(string guid, int id);
        string GetProductsCatalog(string guid);
        string GetUserProfile(string guid);
    }
}
