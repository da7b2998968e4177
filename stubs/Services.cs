// Stand-ins for the outside services the game calls: the Facebook SDK (sign-in, friends, share),
// Firebase (App, Analytics, Messaging, RemoteConfig), Google Mobile Ads (banner, interstitial,
// rewarded video) and Unity IAP (UnityEngine.Purchasing, prices from STORE_PRICES). Plain: they answer on the frame loop.
// The sign-in's graph calls go to the stand-in server; the billing answers unpaid unless a test
// sets Billing.paid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result);
    public enum HttpMethod { GET, POST }

    public interface ILoginResult { string Error { get; } }
    public interface IGraphResult { string RawResult { get; } string Error { get; } }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; } = "";
    }

    public class AccessToken
    {
        public string TokenString;
        public static AccessToken CurrentAccessToken =>
            FB.IsLoggedIn ? new AccessToken { TokenString = PlayerPrefs.GetString("fb_token") } : null;
    }

    /// <summary>
    /// The sign-in: a log-in takes the account named by the setting FACEBOOK_USER (none set: the
    /// person cancels); the session is kept in the prefs as the device keeps it.
    /// </summary>
    public static class FB
    {
        public static bool IsInitialized { get; internal set; }
        public static bool IsLoggedIn => PlayerPrefs.GetString("fb_token") != "";

        public static void Init(InitDelegate onInit, HideUnityDelegate onHide = null, string authResponse = null)
        {
            if (IsInitialized) { Debug.LogWarning("FB.Init has been called already"); return; }
            Engine.Post(() => { IsInitialized = true; onInit?.Invoke(); });
        }

        public static void ActivateApp() => Debug.Log("Facebook: app activated");

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string user = Environment.GetEnvironmentVariable("FACEBOOK_USER") ?? "";
            Engine.Post(() =>
            {
                if (user != "") PlayerPrefs.SetString("fb_token", "fb:" + user);
                callback(new Result { Error = null });
            });
        }

        public static void LogOut() => PlayerPrefs.SetString("fb_token", "");

        public static void ShareLink(Uri link) => Debug.Log("Facebook: share " + link);

        /// <summary>A graph call, sent to the stand-in server with the session's token.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, Dictionary<string, string> data)
        {
            var q = new Dictionary<string, string>(data) { ["access_token"] = PlayerPrefs.GetString("fb_token") };
            string url = "http://graph.facebook.com" + query + "?" + string.Join("&", q.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
            new BestHTTP.HTTPRequest(new Uri(url), (req, resp) =>
                callback(new Result { RawResult = resp != null && resp.IsSuccess ? resp.DataAsText : "", Error = resp == null ? "connection" : null })).Send();
        }
    }
}

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public static class FirebaseApp
    {
        /// <summary>
        /// Always reports Available, and the fix completes at once, while the real check inspects
        /// the device's Google Play services and can report them missing.
        /// </summary>
        public static DependencyStatus CheckDependencies() => DependencyStatus.Available;
        public static Task FixDependenciesAsync() => Task.CompletedTask;
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) => Debug.Log("Firebase event " + name);
    }
}

namespace Firebase.Messaging
{
    public class TokenReceivedEventArgs : EventArgs { public string Token; }
    public class FirebaseMessage { public string From; }
    public class MessageReceivedEventArgs : EventArgs { public FirebaseMessage Message; }

    /// <summary>Push: a device token is handed to the first listener on the next frame.</summary>
    public static class FirebaseMessaging
    {
        static EventHandler<TokenReceivedEventArgs> tokenReceived;
        /// <summary>
        /// Nothing in this stub ever raises MessageReceived, so no push message arrives.
        /// </summary>
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Each handler added gets its own fresh random token on the next frame, so two handlers
        /// see different tokens, whereas the real service delivers the one registration token of
        /// the app install.
        /// </summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                tokenReceived += value;
                string token = Guid.NewGuid().ToString("N");
                Engine.Post(() => value(null, new TokenReceivedEventArgs { Token = token }));
            }
            remove { tokenReceived -= value; }
        }

        public static void Subscribe(string topic) => Debug.Log("Firebase topic " + topic);
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }
    public class ConfigInfo { public LastFetchStatus LastFetchStatus; }

    public class ConfigValue
    {
        public string StringValue;
        public long LongValue => long.TryParse(StringValue, out var l) ? l : 0;
    }

    /// <summary>Remote values come from the setting REMOTE_CONFIG ("key=value;key=value").</summary>
    public static class FirebaseRemoteConfig
    {
        static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
        static Dictionary<string, string> fetched = new Dictionary<string, string>(), active = new Dictionary<string, string>();
        public static ConfigInfo Info { get; } = new ConfigInfo { LastFetchStatus = LastFetchStatus.Pending };

        public static void SetDefaults(IDictionary<string, object> values)
        {
            foreach (var p in values) defaults[p.Key] = "" + p.Value;
        }

        /// <summary>Ends as a fetch over the network does: on a later frame, its continuations off the main thread.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            // The cacheExpiration argument is ignored and every call reads REMOTE_CONFIG again,
            // unlike the real fetch, which serves cached values until they expire.
            var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            UnityEngine.Engine.Post(() =>
            {
                string remote = Environment.GetEnvironmentVariable("REMOTE_CONFIG") ?? "";
                fetched = remote.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
                    .Where(p => p.Length == 2).ToDictionary(p => p[0].Trim(), p => p[1].Trim());
                Info.LastFetchStatus = LastFetchStatus.Success;
                done.SetResult();
            });
            return done.Task;
        }

        /// <summary>
        /// This stub always returns true, even when nothing new was fetched. The real call returns
        /// false when there was no fetched set to activate.
        /// </summary>
        public static bool ActivateFetched() { active = fetched; return true; }

        public static ConfigValue GetValue(string key) =>
            new ConfigValue { StringValue = active.TryGetValue(key, out var v) ? v : defaults.TryGetValue(key, out var d) ? d : "" };
    }
}

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs { public string Message; }
    public class Reward : EventArgs { public double Amount; }
    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public readonly int width, height;
        public AdSize(int width, int height) { this.width = width; this.height = height; }
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);
        public static readonly AdSize SmartBanner = new AdSize(-1, -2);
        public override string ToString() => width + "x" + height;
    }

    public class AdRequest
    {
        public class Builder
        {
            /// <summary>
            /// The test device id is ignored, so every request is built without test devices.
            /// </summary>
            public Builder AddTestDevice(string id) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public static class MobileAds
    {
        /// <summary>
        /// The app id is ignored.
        /// </summary>
        public static void Initialize(string appId) => Debug.Log("Ads initialized");
    }

    /// <summary>A banner: shown at once.</summary>
    public class BannerView
    {
        readonly AdSize size;
        bool destroyed;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public BannerView(string unitId, AdSize size, AdPosition position) { this.size = size; }

        public void LoadAd(AdRequest request)
        {
            // The load never fails, so OnAdFailedToLoad is never raised, and the unit id and
            // position given to the constructor are ignored.
            Engine.Post(() => { if (destroyed) return; Debug.Log("Banner " + size); OnAdLoaded?.Invoke(this, EventArgs.Empty); });
        }

        public void Destroy() => destroyed = true;
    }

    public class InterstitialAd
    {
        bool loaded;
        public event EventHandler<EventArgs> OnAdClosed;
        public InterstitialAd(string unitId) { }
        public void LoadAd(AdRequest request) => Engine.Post(() => loaded = true);
        public bool IsLoaded() => loaded;
        public void Destroy() => loaded = false;

        public void Show()
        {
            loaded = false;
            Debug.Log("Interstitial shown");
            Engine.Post(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }

    /// <summary>The rewarded video: loads, plays and rewards 50 coins.</summary>
    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; internal set; } = new RewardBasedVideoAd();
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string unitId)
        {
            Engine.Post(() => { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); });
        }

        public bool IsLoaded() => loaded;

        /// <summary>
        /// This stub plays even when nothing is loaded and always rewards 50. It raises opening,
        /// started, rewarded and closed within one posted step, and never raises
        /// OnAdLeavingApplication or OnAdFailedToLoad.
        /// </summary>
        public void Show()
        {
            loaded = false;
            Engine.Post(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdStarted?.Invoke(this, EventArgs.Empty);
                Debug.Log("Rewarded video played");
                OnAdRewarded?.Invoke(this, new Reward { Amount = 50 });
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { AppNotKnown, PurchasingUnavailable, NoProductsAvailable }
    public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined, UserCancelled, Unknown }

    public class ProductDefinition { public string id; }
    public class ProductMetadata { public string localizedPriceString, localizedTitle; }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public string receipt;
    }

    public class ProductCollection { public Product[] all; }
    public class PurchaseEventArgs { public Product purchasedProduct; }
    public class PurchaseFailureDescription { public string message; }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface ITransactionHistoryExtensions : IStoreExtension
    {
        string GetLastStoreSpecificPurchaseErrorCode();
        PurchaseFailureDescription GetLastPurchaseFailureDescription();
    }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { ids.Add(id); return this; }
    }

    /// <summary>
    /// The store: it knows the products added and answers every purchase unpaid (declined) unless
    /// a test sets paid; a paid purchase comes with a receipt for the server to validate.
    /// </summary>
    public class Billing : IStoreController, IExtensionProvider, ITransactionHistoryExtensions
    {
        public static bool paid;
        readonly IStoreListener listener;
        string lastError = "";
        public ProductCollection products { get; }

        Billing(IStoreListener listener, ConfigurationBuilder builder)
        {
            this.listener = listener;
            // Each title is the product id, and each price comes from STORE_PRICES, null when no
            // entry names the id. The real store fills both from its catalogue.
            products = new ProductCollection
            {
                all = builder.ids.Select(id => new Product
                {
                    definition = new ProductDefinition { id = id },
                    metadata = new ProductMetadata { localizedTitle = id, localizedPriceString = Price(id) },
                }).ToArray()
            };
        }

        /// <summary>The store's price of a product, from the setting STORE_PRICES ("id=price;id=price").</summary>
        static string Price(string id) =>
            (Environment.GetEnvironmentVariable("STORE_PRICES") ?? "").Split(';').Select(p => p.Split('=', 2))
                .Where(p => p.Length == 2 && p[0].Trim() == id).Select(p => p[1].Trim()).FirstOrDefault();

        internal static void Start(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Billing(listener, builder);
            Engine.Post(() =>
            {
                if (builder.ids.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }

        public void InitiatePurchase(Product product)
        {
            Engine.Post(() =>
            {
                if (!paid)
                {
                    lastError = "declined";
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                // The receipt is a JSON text built here with a new random TransactionID and
                // carries no store signature, and the result that ProcessPurchase returns is
                // ignored.
                product.receipt = "{\"Store\":\"stand-in\",\"TransactionID\":\"" + Guid.NewGuid() + "\",\"produto\":\"" + product.definition.id + "\"}";
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            });
        }

        public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;
        public string GetLastStoreSpecificPurchaseErrorCode() => lastError;
        public PurchaseFailureDescription GetLastPurchaseFailureDescription() => new PurchaseFailureDescription { message = lastError };
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) => Billing.Start(listener, builder);
    }
}
