namespace GoogleMobileAds.Api
{
    public enum AdapterState
    {
        NotReady = 0,
        Ready = 1
    };

    /// <summary>
    /// Native ad format.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// For custom template ads.
        /// </summary>
        CustomTemplate
    };

    public enum Gender
    {
        /// <summary>
        /// Unknown is 0, so an unset Gender field reads as Unknown.
        /// </summary>
        Unknown,

        Male,

        Female
    }
}
