/*
 * Holds the signed-in user's data as process-wide static state, so every page reads and writes the
 * same values without passing an instance around. Most properties only store a value. The login
 * flag is the one member that notifies listeners: it raises IsUserLoginChanged each time its value
 * actually changes.
 */
using System;

namespace WelmeTo
{
    /// <summary>
    /// Здесь хранятся все данные о пользователе
    /// </summary>
    public static class UserInformation
    {
        public static SotialWork Sotial;
        public static string Password;
        public static string Phone;

        #region GUID
        private static string _userGuid;
        /// <summary>
        /// The comparison in the setter only skips assigning an equal string. No event is raised
        /// here, so readers must poll this value to see a change.
        /// </summary>
        public static string UserGuid
        {
            get { return _userGuid; } 
            set
            {
                if (_userGuid != value) { _userGuid = value; } 
            }
        }
        #endregion

        #region IsUserLogin
        private static bool _isUserLogin;
        /// <summary>
        /// Setting the same value twice raises the event once, because the handler runs only when
        /// the stored flag really changes.
        /// </summary>
        public static bool IsUserLogin
        {
            get { return _isUserLogin; } 
            set
            {
                if (_isUserLogin != value)
                {
                    _isUserLogin = value;
                    OnIsUserLoginChanged();
                }
            }
        }
        public static event EventHandler IsUserLoginChanged;
        public static void OnIsUserLoginChanged()
        {
            // Copying the delegate first means the null check and the call see the same handler
            // list, even if a subscriber detaches in between.
            var handler = IsUserLoginChanged;
            if (handler != null)
            {
                // Listeners receive the new login state, boxed, as the sender instead of the
                // class, and the event arguments are empty.
                handler(IsUserLogin, EventArgs.Empty);
            }
        }
        #endregion

        #region Name
        private static string _name;
        public static string Name
        {
            get { return _name; }
            set
            {
                if (value != _name) { _name = value; } 
            }
        }
        #endregion

        public static string FamaliName { get; set; }

        #region AvatarImage
        private static Uri _avatarImage;
        public static Uri AvatarImage
        {
            get { return _avatarImage; }
            set
            {
                if (value != _avatarImage) { _avatarImage = value; } 
            }
        }
        #endregion

        #region AvatarImagePath
        private static string _avatarImagePath;
        public static string AvatarImagePath
        {
            get { return _avatarImagePath; }
            set
            {
                if (value != _avatarImagePath) {_avatarImagePath = value;} 
            }
        }
        #endregion

        public static Uri SourceForPullOnWall { get; set; }

        #region BestPhoto
        private static Uri _bestPhoto;
        public static Uri BestPhoto
        {
            get { return _bestPhoto; }
            set
            {
                if (value != _bestPhoto) {_bestPhoto = value;}
            }
        }
        #endregion
    }
}
