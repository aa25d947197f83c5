/*
 * A Facebook friend filled in by Unity serialization. Its field names follow the response keys:
 * name, first_name, the nested picture.data.url, and currency.user_currency. It is exposed through
 * the RemoteSocialUser contract. The display name comes from the first name, shortened for layout.
 * The picture URL is read through two nested private classes that mirror the nesting in the
 * response.
 */
using UnityEngine;
using Alsanor.Semver;

namespace Alsanor.Adv5.Services
{
    [System.Serializable]
    public class FacebookUser : RemoteSocialUser
    {
        private const int MaxChars = 15;

        [SerializeField]
        private string name;

        [SerializeField]
        private string first_name;

        [SerializeField]
        private Picture picture;

        [SerializeField]
        private CurrencyInfo currency = new CurrencyInfo();
        public string Currency
        {
            get
            {
                return currency.UserCurrency;
            }
        }

        public override string GetName ()
        {
            // A 20-character first name returns its first 15 characters plus "...", which is 18
            // characters. A name of exactly 15 characters is returned unchanged.
            if (first_name.Length > MaxChars) {
                return first_name.Substring(0, MaxChars) + "...";
            }
            return first_name;
        }

        public override string GetPictureUrl ()
        {
            // Reads the URL stored under picture.data.url.
            return picture.Url;
        }

        [System.Serializable]
        private class Picture
        {
            [SerializeField]
            private PictureData data;

            public string Url
            {
                get
                {
                    return data.url;
                }
            }

            [System.Serializable]
            private class PictureData
            {
                [SerializeField]
                public string url;
            }
        }

        [System.Serializable]
        private class CurrencyInfo
        {
            [SerializeField]
            private string user_currency;
            public string UserCurrency
            {
                get
                {
                    return user_currency;
                }
            }
        }
    }
}
