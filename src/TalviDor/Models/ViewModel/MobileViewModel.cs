/*
 * Carries four download addresses as strings, one native and one H5 address for each of Android
 * and iOS.
 */
namespace TalviDor.Models.ViewModel
{
    public class MobileViewModel
    {
        public string ANDROID_MOBILE_DOWNLOAD_URL { get; set; }

        public string IOS_MOBILE_DOWNLOAD_URL { get; set; }

        public string IOS_MOBILE_H5_DOWNLOAD_URL { get; set; }

        public string ANDROID_MOBILE_H5_DOWNLOAD_URL { get; set; }
    }
}
