/*
 * A plain shop model for a location: coordinates, distance, address, site, description, title,
 * opening and closing times and a way string. Every setter stores the value only when it differs
 * from the current one. No change notification is raised, so a bound view does not pick up later
 * assignments by itself.
 */
namespace WelmeTo
{
    public class Shop
    {
        /// <summary>
        /// Distantion is a double, matching DeserializeShopData.Distantion; this class does not
        /// compute it from the coordinates.
        /// </summary>
        private double _distantion;
        /// <summary>
        /// Id is int while DeserializeShopData.Id is decimal, so values need an explicit
        /// conversion, and a decimal-to-int cast throws for values out of range.
        /// </summary>
        private int _id;
        /// <summary>
        /// Coordinates are doubles here although DeserializeShopData carries them as strings, so
        /// they must be parsed before assignment.
        /// </summary>
        private double _latitude;
        private double _longitude;
        private string _address;
        private string _site;
        private string _description;
        private string _title;
        private string _openTime;
        private string _closeTime;
        private string _way;

        public double Distantion
        {
            get { return _distantion; }
            set
            {
                if (value != _distantion)
                {
                    _distantion = value;
                }
            }
        }

        public int Id
        {
            get { return _id; }
            set
            {
                if (value != _id)
                {
                    _id = value;
                }
            }
        }

        public double Latitude
        {
            get { return _latitude; }
            set
            {
                if (value != _latitude)
                {
                    _latitude = value;
                }
            }
        }

        public double Longitude
        {
            get { return _longitude; }
            set
            {
                if (value != _longitude)
                {
                    _longitude = value;
                }
            }
        }

        public string Address
        {
            get { return _address; }
            set
            {
                if (value != _address)
                {
                    _address = value;
                }
            }
        }

        public string Site
        {
            get { return _site; }
            set
            {
                if (value != _site)
                {
                    _site = value;
                }
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (value != _description)
                {
                    _description = value;
                }
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (value != _title)
                {
                    _title = value;
                }
            }
        }

        /// <summary>
        /// Opening and closing times stay as strings; no parsing or comparison of them happens
        /// here.
        /// </summary>
        public string OpenTime
        {
            get { return _openTime; }
            set
            {
                if (value != _openTime)
                {
                    _openTime = value;
                }
            }
        }

        public string CloseTime
        {
            get { return _closeTime;}
            set
            {
                if (value != _closeTime)
                {
                    _closeTime = value;
                }
            }
        }

        public string Way
        {
            get { return _way; }
            set
            {
                if (value != _way)
                {
                    _way = value;
                }
            }
        }
    }
}
