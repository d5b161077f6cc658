/*
 * A base for ad integrations whose virtual members do nothing: load, init, refresh and banner
 * placement calls are empty, and the show call and the size, loaded and shown queries return false
 * or 0.
 */
namespace com.alremex.meat
{
    /// <summary> An external Unity AdMob Banner handler.  Should not be called by end-user</summary>
    public class MEATAdPlatform
    {
        public string BannerId
        {
            get;
            set;
        }
        public string InterstitialId
        {
            get;
            set;
        }

        public virtual void LoadInterstitial(string adUnitid)
        {
        }

        /// <summary>
        /// Returns false here, so callers see that no interstitial was shown unless a subclass
        /// overrides this.
        /// </summary>
        public virtual bool ShowInterstitial(bool always, bool block, bool reload)
        {
            return false;
        }

        public virtual void InitBanner(string addUnitId)
        {
        }

        /// <summary> For external use</summary>
        public virtual void RefreshBanner()
        {
        }

        public virtual void ShowBannerTop()
        {
        }

        public virtual void ShowBannerBottom()
        {
        }

        public virtual void RemoveBanner()
        {
        }

        public virtual float BannerHeight { get { return 0; } }

        public virtual float BannerWidth { get { return 0; } }

        public virtual bool BannerLoaded { get { return false; } }
        public virtual bool BannerIsShown { get { return false; } }

        public virtual bool InterstitialLoaded { get { return false; } }

    }
}
