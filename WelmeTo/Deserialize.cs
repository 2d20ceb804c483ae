/*
 * Holds the JSON response shapes read through Newtonsoft.Json and the SQLite table classes stored
 * on the device. Serializer.Deserialize turns a response string into one of the envelope types.
 * Each envelope carries the inherited Success flag and ErrorReason text plus a list of items whose
 * fields mirror the JSON. User, FigureBd and FavoriteProduct are instead mapped to local tables by
 * sqlite-net, and the repository classes read and write them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace WelmeTo
{
    internal static class Serializer
    {
        /// <summary>
        /// By default Json.NET matches JSON keys to properties without regard to case, which is why
        /// lower-case members such as data and path bind as well. Malformed text makes it throw
        /// rather than return null.
        /// </summary>
        internal static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    /// <summary>
    /// Every envelope class in this file derives from it, so callers can test Success and read
    /// ErrorReason before touching the data list.
    /// </summary>
    public class AllMastHaveDeserialize
    {
        /// <summary>
        /// Выполнение команды
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Возникшие ошибки
        /// </summary>
        public string ErrorReason { get; set; }
    }

    public class DeserialiseCatalog : AllMastHaveDeserialize
    {
        /// <summary>
        /// Named in lower case, unlike most of the other envelopes; it still binds to a data key of
        /// any case.
        /// </summary>
        public System.Collections.Generic.List<DeserializeCatalogData> data { get; set; }
    }

    public class DeserializeCatalogData
    {
        public string path { get; set; }
        public string title { get; set; }
        /// <summary>
        /// Both price and productId are decimal. CatalogViewModel casts price to int, which
        /// truncates, so 149.90 shows as 149, and passes productId on as the cell's ServerId.
        /// </summary>
        public decimal price { get; set; }
        public decimal productId { get; set; }
        public bool inFavorites { get; set; }
    }

    public class DeserializeRegistration : AllMastHaveDeserialize
    {
        public System.Collections.Generic.List<DeserializeRegistrationData> Data { get; set; }
    }

    public class DeserializeRegistrationData
    {
        public string Password { get; set; }
    }

    public class DeserializeAdvice : AllMastHaveDeserialize
    {
        public System.Collections.Generic.List<DeserializeAdviceData> Data { get; set; }
    }

    public class DeserializeAdviceData
    {
        public string Text { get; set; }
    }

    public class DeserializeSotialAuth : AllMastHaveDeserialize
    {
        public System.Collections.Generic.List<DeserializeSotialAuthData> Data { get; set; }
    }

    public class DeserializeSotialAuthData
    {
        public string Guid { get; set; }

        public string UserExists { get; set; }
    }

    public class DeserializeAuth : AllMastHaveDeserialize
    {
        public System.Collections.Generic.List<DeserializeAuthData> Data { get; set; }
    }

    public class DeserializeAuthData
    {
        public string Guid { get; set; }
    }

    public class DeserializeFollowed: AllMastHaveDeserialize
    {
        public System.Collections.Generic.List<DeserializeFollowedData> Data { get; set; }
    }
    public class DeserializeFollowedData
    {
        public bool Followed { get; set; }
    }

    public class DeserializeSendFoto : AllMastHaveDeserialize
    {
        public System.Collections.Generic.List<DeserializeSendFotoData> Data { get; set; }
    }
    public class DeserializeSendFotoData
    {
        public decimal Id { get; set; }
        public string Path { get; set; }
    }

    public class DeserializeVotingResult: AllMastHaveDeserialize
    {
        public System.Collections.Generic.List<DeserializeVotingResultData> Data { get; set; }
    }

    public class DeserializeVotingResultData
    {
        public int FirstPhotoPercent { get; set; }
        public int SecondPhotoPercent { get; set; }
    }


    /// <summary>
    /// Stored in the local table named User; UserRepository reads its first row as the current
    /// user.
    /// </summary>
    [SQLite.Table("User")]
    public class User
    {
        /// <summary>
        /// The key lives in column _id. With AutoIncrement, sqlite-net assigns it on Insert, and
        /// the repositories treat an Id of 0 as an unsaved row.
        /// </summary>
        [SQLite.Column("_id")]
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }
        public string FamaliName { get; set; }
        public DateTime Birthday { get; set; }
        public string Email { get; set; }
        public string Guid { get; set; }
        public string UserTypeAuth { get; set; }
        public string AvatarImageSource { get; set; }
        public string AvatarImagePath { get; set; }
        public string ClosesSize { get; set; }
        public string BraSize { get; set; }
        public string PantsSize { get; set; }
        public string Token { get; set; }
    }

    public class DeserializeActualPhotos : AllMastHaveDeserialize
    {
        public System.Collections.Generic.List<DeserializeActualPhotosData> Data { get; set; }
    }
    /// <summary>
    /// Its three fields match ActualPhotos' Id, Description and Path, whose Path setter needs an
    /// absolute URI string.
    /// </summary>
    public class DeserializeActualPhotosData
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string Path { get; set; }
    }
    public class DeserializeComplain : AllMastHaveDeserialize
    {
        public System.Collections.Generic.List<DeserializeComplainData> Data { get; set; }
    }
    public class DeserializeComplainData
    {
        public string Message { get; set; }
    }

    public class DeserializeSpecialOffers : AllMastHaveDeserialize
    {
        public System.Collections.Generic.List<DeserializeSpecialOffersData> Data { get; set; }
    }

    /// <summary>
    /// Here productId is int, while the catalog and product-card items use decimal for the same
    /// key.
    /// </summary>
    public class DeserializeSpecialOffersData
    {
        public decimal price { get; set; }
        public int OfferId { get; set; }
        public string Path { get; set; }
        public string Title { get; set; }
        public int productId { get; set; }
    }

    public class DeserializeProductCart : AllMastHaveDeserialize
    {
        public System.Collections.Generic.List<DeserializeProductCartData> Data { get; set; }
    }

    /// <summary>
    /// Title, Description, Price and Path correspond to Product members, but Product keeps Path and
    /// BuyLink as Uri while here they are strings.
    /// </summary>
    public class DeserializeProductCartData
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
        public string Path { get; set; }
        public string article { get; set; }
        public string buyLink { get; set; }
        public string composition { get; set; }
        public string care { get; set; }
        public decimal productId { get; set; }
        public string series { get; set; }
        public string weight { get; set; }
        public bool inFavorites { get; set; }
    }

    /// <summary>
    /// Local table FigureBD. FigureRepository sorts by PhotoId and deletes by it, while Id stays
    /// the local auto-increment key.
    /// </summary>
    [SQLite.Table("FigureBD")]
    public class FigureBd
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        [SQLite.Column("_id")]
        public int Id { get; set; }
        public string ImagePath { get; set; }
        public string ImageSource { get; set; }
        public int Mark { get; set; }
        public int PhotoId { get; set; }
        public string Qr { get; set; }
    }

     /// <summary>
     /// Local favorites table. ServerId holds the server's product id, the value ProductRepository
     /// searches by, while Id is the local key.
     /// </summary>
     [SQLite.Table("FavoriteProduct")]
    public class FavoriteProduct
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        [SQLite.Column("_id")]
        public int Id { get; set; }
        public int ServerId { get; set; }
        public string ImageSourceUrl { get; set; }
        public string Title { get; set; }
        public decimal Price { get; set; }
        public string VendorCode { get; set; }
        public string Mass { get; set; }
        public string Series { get; set; }
        public string Description { get; set; }
    }

    public class DeserializePartners : AllMastHaveDeserialize
    {
        public System.Collections.Generic.List<DeserializePartnersData> Data { get; set; }
    }
    /// <summary>
    /// Id and FilePath line up with Partner's Id and Path; Id is decimal here and int there.
    /// </summary>
    public class DeserializePartnersData
    {
        public decimal Id { get; set; }
        public string Name { get; set; }
        public string FilePath { get; set; }
    }

    public class DeserializeFigures : AllMastHaveDeserialize
    {
        public System.Collections.Generic.List<DeserializeFiguresData> Data { get; set; }
    }
    public class DeserializeFiguresData
    {
        public decimal Id { get; set; }
        public string FilePath { get; set; }
        public int Vote { get; set; }
    }

    public class DeserializeShop : AllMastHaveDeserialize
    {
        public System.Collections.Generic.List<DeserializeShopData> Data { get; set; }
    }

    /// <summary>
    /// Latitude and Longitude arrive as strings, whereas Shop holds them as double.
    /// </summary>
    public class DeserializeShopData
    {
        public decimal Id { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Address { get; set; }
        public string Site { get; set; }
        public string Description { get; set; }
        public string Title { get; set; }
        public string OpenTime { get; set; }
        public string CloseTime { get; set; }
        public double Distantion { get; set; }
        public string Way { get; set; }
    }

    public class ProfileDeserialize : AllMastHaveDeserialize
    {
        public System.Collections.Generic.List<ProfileDeserializeData> data { get; set; }
    }

    /// <summary>
    /// secondNmae and the other lower-case names bind to JSON keys spelled the same way, ignoring
    /// case.
    /// </summary>
    public class ProfileDeserializeData
    {
        public string name { get; set; }
        public string secondNmae { get; set; }
        public DateTime birthday { get; set; }
        public string closesSize { get; set; }
        public string braSize { get; set; }
        public string pantsSize { get; set; }
    }
}
