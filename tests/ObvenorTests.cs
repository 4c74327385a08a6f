/*
 * Tests the obvenor advertising and content path with no server: configuration and content URLs
 * are file URIs inside the test's own save folder. The first test restarts the game with
 * StartObvenor several times and, after each start, checks what Initialize set: the completion
 * event, the app key, the configuration backup, the network order, the interstitial delays and the
 * cached content. The other tests give ConfigurationParser, AdsNetworksSystem, ContentManager with
 * LocalContent, and CrossPromoManager hand-made inputs directly. Their results therefore do not
 * depend on the static state an earlier Initialize left behind.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Example;
using obvenor;
using obvenor.AdsNetworks;
using obvenor.Config;
using obvenor.Content;
using obvenor.CrossPromo;
using obvenor.Utils;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The obvenor path. Obvenor and ObvenorAdsManager keep static state for the whole process (an earlier
    /// Initialize, e.g. PetsTests', stays), so one test drives Initialize through its phases asserting only what
    /// each phase sets; the others drive the classes it rests on directly.
    /// </summary>
    public class ObvenorTests : GameTest
    {
        /// <summary>
        /// Written with single quotes for readability and made into JSON by replacing them with
        /// double quotes. Every value, numbers included, is a string, and that is what the parser
        /// test below works on. The two video networks weigh 5 (unity_ads) and 2 (applovin), and
        /// the meta keys unity_ads and net_off carry the counts 2 and 0 that the order assertions
        /// rely on.
        /// </summary>
        static readonly string Config = (@"{'app_id':'local-test','config_ts':'1','adn_ts':'1','cdn_ts':'1','meta_ts':'1',
'networks':[{'network_id':'1','type_id':'1','weight':'1','network_iid':'applovin','type_iid':'interstitial'},
 {'network_id':'2','type_id':'2','weight':'5','network_iid':'unity_ads','type_iid':'video'},
 {'network_id':'1','type_id':'2','weight':'2','network_iid':'applovin','type_iid':'video'}],
'content':[{'name':'crosspromo_promo','type':'video','file':'promo.mp4','url':'store/promo','limit':'3','metats':'1','filets':'1'},
 {'name':'crosspromostatic_promo','type':'image','file':'promo.png','metats':'1','filets':'1'}],
'meta':[{'key':'interstitial_gameover_delay','value':'5'},{'key':'interstitial_delay','value':'100'},{'key':'unity_ads','value':'2'},{'key':'net_off','value':'0'}]}").Replace('\'', '"');

        /// <summary>A PNG header of a 64x32 image.</summary>
        static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 64, 0, 0, 0, 32, 8, 6, 0, 0, 0 };

        /// <summary>Restarts the game (keeping the saves) with the scene's AdvertsManager on the obvenor path in debug mode.</summary>
        void StartObvenor(string configUrl)
        {
            // Rebuilds the scene like Start but without reseeding Random, and sets the obvenor
            // flags between Build and LoadScene so the loaded scene already runs on the obvenor
            // path.
            EngineLoop.Reset();
            EngineLoop.SetDataPath(saves);
            scene = SceneBuilder.Build();
            scene.Adverts.useObvenor = scene.Adverts.obvenorDebugMode = true;
            // In debug mode obvenorId receives the configuration URL itself; every caller here
            // passes a file URI.
            scene.Adverts.obvenorId = configUrl;
            EngineLoop.LoadScene();
            EngineLoop.Run(0.5f, Frame);
        }

        [Fact]
        public void ConfigurationIsFetchedBackedUpAndServesAdsAndContent()
        {
            // The cdn folder holds both the configuration file and the content files, all reached
            // through file URIs.
            string cdn = Path.Combine(saves, "cdn"), configFile = Path.Combine(cdn, "config.json");
            Directory.CreateDirectory(cdn);
            // A format with {0} for the file name, so promo.png resolves to a file inside cdn; the
            // trailing slash keeps cdn as a folder in the URI.
            Obvenor.DebugContentUrl = new Uri(cdn + "/").AbsoluteUri + "{0}";
            var results = new List<bool>();
            // Kept in a variable so the very same delegate can be removed at the end; the static
            // event would otherwise keep it after this test.
            Action<bool> onInit = results.Add;
            Obvenor.OnInitializationCompleted += onInit;

            // No file and no backup: no configuration, and AdvertsManager shows no video.
            StartObvenor(new Uri(configFile).AbsoluteUri);
            // A single false completion: the file does not exist yet, and the new save folder
            // holds no backup.
            Assert.Equal(new[] { false }, results);
            var diamonds = vals.getDiamonds();
            // With no configured network the rewarded video pays nothing, so the diamond count
            // stays the same.
            engine.showVideoForGems(5);
            Assert.Equal(diamonds, vals.getDiamonds());

            // The file now exists, so the next start downloads it and Initialize can complete with
            // true.
            File.WriteAllText(configFile, Config);
            File.WriteAllBytes(Path.Combine(cdn, "promo.png"), Png);
            // Cleared before each start so that start's completions are counted on their own.
            results.Clear();
            StartObvenor(new Uri(configFile).AbsoluteUri);
            // One completion per start, however often Initialize ran before.
            Assert.Equal(new[] { true }, results);
            Assert.True(ObvenorAdsManager.Initialized);
            Assert.Equal("local-test", Obvenor.AppKey);
            // The backup holds the downloaded text exactly; the last start below depends on it
            // once the file is deleted.
            Assert.Equal(Config, ConfigurationBackup.GetLastSavedConfig());
            // Highest weight first; unity_ads twice, as its metadata count says.
            Assert.Equal(new[] { "unity_ads", "unity_ads", "applovin", "unity_ads" },
                Enumerable.Range(0, 4).Select(i => Obvenor.NextAdNetworkForType("video").NetworkName));
            // When every network's count is zero, the top one serves rather than the stack cycling forever.
            var off = new AdsNetworkInfo { NetworkName = "net_off", Weight = 1, TypeName = "video" };
            // The only network here is net_off, named like the net_off meta key that Config sets
            // to 0.
            Assert.Equal("net_off", new AdsNetworksSystem(new[] { off }).NextAdNetworkForType("video").NetworkName);
            // Now a configured video network serves, so the same call adds 5 diamonds.
            engine.showVideoForGems(5);
            Assert.Equal(diamonds + 5, vals.getDiamonds());

            // The interstitial comes from applovin (SetIdForAd); each location waits its own delay.
            var ads = scene.Adverts;
            // The 5.2 s wait fits interstitial_gameover_delay 5 for AdvertsManager's own location,
            // while the menu location, shown at the same moment, is still waiting, as expected
            // under interstitial_delay 100.
            Assert.True(ads.hasInterstitial());
            ads.showInterstitialIfNeeded();
            Assert.False(ads.hasInterstitial());
            Assert.True(ObvenorAdsManager.ShowInterstitial(null, null, "menu"));
            Wait(5.2f);
            Assert.True(ads.hasInterstitial());
            Assert.False(ObvenorAdsManager.HasInterstitial("menu"));

            Assert.True(Obvenor.IsContentManagerReady);
            // The bytes come back exactly as written to cdn/promo.png.
            Assert.True(Obvenor.GetAsset("crosspromostatic_promo", out var image));
            Assert.Equal(Png, image.Bytes);
            Assert.True(Obvenor.CrossPromoInitialized);
            // The video entry becomes the promo and the PNG becomes its static frame, 64 wide as
            // Png's summary states.
            var promo = Obvenor.GetPromoData();
            Assert.Equal("crosspromo_promo", promo.VideoAsset.Id);
            Assert.Equal(64, promo.StaticFrame.width);

            // A content downloader reports only its own downloads (not a config fetched again), each with its own entry.
            var downloader = new ContentDownloader();
            var limits = new List<int>();
            downloader.OnAssetDownloadCompleted += (asset, ok) => limits.Add(asset.ShowLimit);
            ConfigurationDownloader.DownloadFromUrl(new Uri(configFile).AbsoluteUri);
            // The same asset is downloaded twice, with limits 1 and 2. The short wait before each
            // request and after the loop lets every download finish, so the event reports 1 and
            // then 2, each from its own entry.
            foreach (var limit in new[] { 1, 2 })
            {
                Wait(0.1f);
                downloader.DownloadAsset(new ContentEntry { Name = "crosspromostatic_promo", Type = ContentType.Image, FilePath = "promo.png", Limit = limit });
            }
            Wait(0.1f);
            Assert.Equal(new[] { 1, 2 }, limits);

            // Nothing to download: the backup configuration and the content cached on disk serve.
            File.Delete(configFile);
            File.Delete(Path.Combine(cdn, "promo.png"));
            results.Clear();
            StartObvenor(new Uri(configFile).AbsoluteUri);
            // Removed before the assertions so that a failing one cannot leave the handler
            // attached.
            Obvenor.OnInitializationCompleted -= onInit;
            Assert.Equal(new[] { true }, results);
            Assert.True(Obvenor.GetAsset("crosspromostatic_promo", out image));
            Assert.Equal(Png, image.Bytes);
        }

        [Fact]
        public void TheParserTypesTheConfigurationAndRejectsBadNumbers()
        {
            // Each call parses the text again, so every edit below starts from a fresh copy.
            ConfigurationJson Json() => JsonUtility.FromJson<ConfigurationJson>(Config);
            Assert.True(ConfigurationParser.Parse(Json(), out var c));
            // networks[1] is the unity_ads video entry; its weight "5" is read as the double 5.0.
            Assert.Equal((2, "unity_ads", "video", 5.0), (c.AdsNetworks[1].TypeId, c.AdsNetworks[1].NetworkName, c.AdsNetworks[1].TypeName, c.AdsNetworks[1].Weight));
            Assert.Equal((ContentType.Video, 3, "store/promo"), (c.Content[0].Type, c.Content[0].Limit, c.Content[0].Url));
            Assert.Equal(("unity_ads", "2"), (c.Metadata[2].Key, c.Metadata[2].Value));

            // A bad content number keeps the entry, with that field and the later ones at zero; an unknown type is Unknown.
            var json = Json();
            // Worked case: validto 9 is read before the bad limit, so ValidTo stays 9, while Limit
            // and MetaTimestamp, read after it, stay 0. Take(1) keeps only this edited entry.
            json.content[0].type = "swf";
            json.content[0].validto = "9";
            json.content[0].limit = "x";
            json.content = json.content.Take(1).ToArray();
            Assert.True(ConfigurationParser.Parse(json, out c));
            Assert.Equal((ContentType.Unknown, 9L, 0, 0L), (c.Content[0].Type, c.Content[0].ValidTo, c.Content[0].Limit, c.Content[0].MetaTimestamp));
            // A missing content list is not an error; Content is simply null.
            json.content = null;
            Assert.True(ConfigurationParser.Parse(json, out c));
            Assert.Null(c.Content);

            // A bad network weight rejects the whole configuration, unlike a bad content number.
            json.networks[0].weight = "heavy";
            Assert.False(ConfigurationParser.Parse(json, out c));
            json = Json();
            // An empty top-level timestamp rejects it as well.
            json.meta_ts = "";
            Assert.False(ConfigurationParser.Parse(json, out c));

            // A culture with a decimal comma still reads the config's point.
            var culture = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            // Moved off the comma, which would otherwise be both the group and the decimal
            // separator.
            comma.NumberFormat.NumberGroupSeparator = " ";
            CultureInfo.CurrentCulture = comma;
            json = Json();
            // Under this culture "2.5" reads as 2.5 only if the parser uses an invariant format.
            json.networks[0].weight = "2.5";
            try { Assert.True(ConfigurationParser.Parse(json, out c) && c.AdsNetworks[0].Weight == 2.5); }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void NetworksAreServedHighestWeightFirstAndAFailureMovesOn()
        {
            AdsNetworkInfo Net(string name, double weight, string type = "video", int typeId = 2) =>
                new AdsNetworkInfo { NetworkName = name, Weight = weight, TypeName = type, TypeId = typeId };
            // Video weights 1, 5 and 3, so the order is high, mid, low, after which the cycle
            // begins again with high. The interstitial network is kept out of the video stack.
            var networks = new[] { Net("net_low", 1), Net("net_high", 5), Net("net_mid", 3), Net("net_inter", 1, "interstitial", 1) };
            var system = new AdsNetworksSystem(networks);
            Assert.Equal(new[] { "net_high", "net_mid", "net_low", "net_high" },
                Enumerable.Range(0, 4).Select(i => system.NextAdNetworkForType("video").NetworkName));
            // The overload taking a type id, here 1, picks the interstitial stack.
            Assert.Equal("net_inter", system.NextAdNetworkForType(1).NetworkName);

            // A fresh system, so the earlier picks do not count; one reported failure of net_high
            // moves serving on to net_mid.
            system = new AdsNetworksSystem(networks);
            system.ReportAdNetworkFail("video", "net_high");
            Assert.Equal("net_mid", system.NextAdNetworkForType("video").NetworkName);
        }

        [Fact]
        public void CachedContentIsRefreshedByItsTimestamps()
        {
            // Four cached assets, all with timestamps 1; a new LocalContent reads them back from
            // disk below.
            var local = new LocalContent();
            foreach (var id in new[] { "a", "b", "c", "gone" })
                local.SaveAsset(new ContentAsset { Id = id, Type = ContentType.Video, Bytes = new byte[] { 1 }, FileTimestamp = 1, MetaTimestamp = 1, TargetUrl = "old" });
            ContentEntry Entry(string name, long file, long meta) =>
                new ContentEntry { Name = name, Type = ContentType.Video, Url = "new", FileTimestamp = file, MetaTimestamp = meta };
            // a has a newer file, so its bytes are dropped and its URL is updated; b has newer
            // meta, so only the URL changes; c matches and keeps "old"; d is added; gone is not
            // listed and disappears.
            var manager = new ContentManager(new[] { Entry("a", 2, 1), Entry("b", 1, 2), Entry("c", 1, 1), Entry("d", 1, 1) });
            manager.Process();
            Assert.True(manager.IsReady);

            // A new LocalContent reads back what the manager saved.
            var assets = new LocalContent().Assets.ToDictionary(t => t.Id);
            Assert.Equal(new[] { "a", "b", "c", "d" }, assets.Keys.OrderBy(k => k));
            Assert.Null(assets["a"].Bytes);
            Assert.Equal(new byte[] { 1 }, assets["b"].Bytes);
            Assert.Equal(("new", "new"), (assets["a"].TargetUrl, assets["b"].TargetUrl));
            Assert.Equal("old", assets["c"].TargetUrl);
        }

        [Fact]
        public void CrossPromoPicksAPromoWithViewsLeftAndAClickEndsEveryPromoOfItsUrl()
        {
            // ValidTo values are compared with this time in seconds.
            long now = TimeUtils.NowSeconds();
            ContentAsset Promo(string id, string url, int limit, long validTo) => new ContentAsset
                { Id = id, Type = ContentType.Video, TargetUrl = url, ShowLimit = limit, ValidTo = validTo, FileTimestamp = 1, MetaTimestamp = 1 };
            // crosspromo_live is the expected pick: it has views left and a ValidTo in the future.
            // The others have a zero limit, a ValidTo ten seconds ago, or a name without the
            // crosspromo_ prefix.
            var assets = new[]
            {
                Promo("crosspromo_used", "store/a", 0, 0), Promo("crosspromo_old", "store/a", 5, now - 10),
                Promo("crosspromo_other", "store/b", 5, now - 10), Promo("promo_live", "store/a", 5, 0),
                Promo("crosspromo_live", "store/a", 2, now + 1000),
                new ContentAsset { Id = "crosspromostatic_live", Type = ContentType.Image, Bytes = Png },
            };
            var manager = new CrossPromoManager();
            manager.FeedWithAssets(assets);
            var promo = manager.GetPromoData();
            Assert.Equal("crosspromo_live", promo.VideoAsset.Id);
            Assert.Equal(64, promo.StaticFrame.width);
            // The counter holds the views left: a limit of 2, minus this show, gives 1.
            Assert.Equal(1, promo.ShowCounter);

            manager.CrossPromoAdClicked(promo);
            // The click zeroes the counters of every promo for store/a, kept in PlayerPrefs under
            // ShowCounter_ plus the id; the store/b promo keeps 5.
            Assert.Equal((0, 0, 5), (PlayerPrefs.GetInt("ShowCounter_crosspromo_live"), PlayerPrefs.GetInt("ShowCounter_crosspromo_old"),
                PlayerPrefs.GetInt("ShowCounter_crosspromo_other")));
            // A new manager reads those saved counters and finds no promo left to show.
            manager = new CrossPromoManager();
            manager.FeedWithAssets(assets);
            Assert.False(manager.Ready);
        }
    }
}
