/*
 * Fetches a promotion list once at startup and drives the banner and store screens from it. Awake
 * picks the bridge that matches the screen's shape and starts ReadInfoFile, which downloads a
 * line-based text file and fills the single BannerInfo and the games list. It then starts
 * _FetchGamePosters, which loads each image from a disk cache or the network, sets isBannerReady,
 * then isReady, and raises OnReady. ShowBanner and ShowStore do nothing until those flags allow.
 * Clicks come back through OnBannerLinkClick and GameInfo.OpenURL, and banner show counts and
 * reward claims persist in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ZenteDor
{
    public class PromoteSystem : MonoBehaviour
    {
        private static PromoteSystem _refrence;
        public enum Orientation { Portrait, Landscape };
        public enum Market { Cafe, Myket, Other };

        /// <summary>
        /// Awake always overwrites _orientation from the screen size, so a value set in the
        /// Inspector has no effect.
        /// </summary>
        public Orientation _orientation;
        /// <summary>
        /// _market picks which store URL the banner and the game slots open; PromoteGameSlot reads
        /// it directly.
        /// </summary>
        public Market _market;

        public PromoteBridge _portraitBridge;
        public PromoteBridge _landscapeBridge;
        
        public string fileUrl = "http://promo.example/Products/eGames.xml";
        /// <summary>
        /// bundleID is this app's own id. Games with that id are dropped from the list, and a
        /// banner whose bundle equals it is never marked ready.
        /// </summary>
        public string bundleID;

        BannerInfo banner = new BannerInfo();
        List<GameInfo> games = new List<GameInfo>();
        List<int> loadedGames = new List<int>();
        /// <summary>
        /// isReady turns true only when _FetchGamePosters finishes, so if the list file fails to
        /// download it stays false and neither screen ever opens. isBannerReady is true once at
        /// least one of the two banner images has loaded.
        /// </summary>
        private bool isReady = false;
        private bool isBannerReady = false;
        PromoteBridge _selectedBridge;
        int[] seenGames;

        public static PromoteSystem Instance
        {
            get
            {
                return _refrence;
            }
        }

        public event System.Action OnReady;
        public event System.Action<int> OnRewardCoin;

        public bool IsReady
        {
            get
            {
                return isReady;
            }
        }
        void Update()
        {
            // B and S open the banner and the store from the keyboard, through the same readiness
            // checks as any other caller.
            if (Input.GetKeyDown(KeyCode.B))
            {
                ShowBanner();
            }

            if (Input.GetKeyDown(KeyCode.S))
            {
                ShowStore();
            }
        }

        public void ShowBanner()
        {
            Debug.Log("ShowBanner: isBannerReady" + isBannerReady);
            Debug.Log("ShowBanner: isReady" + isReady);
            Debug.Log("ShowBanner: banner.CanShow()" + banner.CanShow());
            // A banner shows only after all posters have been processed, when one of its images
            // loaded and when its repeat rules allow. SetShow then records the show for CanShow's
            // next check.
            if (isReady && isBannerReady && banner.CanShow() )
            {
                _selectedBridge.ActiveBanner(banner);
                banner.SetShow();
            }
        }
        public void ShowStore()
        {
            if (isReady)
            {
                // The store needs only isReady. Games whose poster failed still get a slot with no
                // sprite, and the top image may be unset.
                _selectedBridge.ActiveStore(banner, games.ToArray());
            }
        }
        private void Awake()
        {
            _refrence = this;
            // Kept across scene loads, so the fetched list and images stay available in later
            // scenes.
            DontDestroyOnLoad(this.gameObject);

            // The orientation is fixed once here, and a screen exactly as wide as it is tall
            // counts as portrait. The other bridge is destroyed, so a later rotation cannot switch
            // to it.
            if (Screen.width > Screen.height)
            {
                _orientation = Orientation.Landscape;
                Destroy(_portraitBridge.gameObject);
                _selectedBridge = _landscapeBridge;
            }
            else
            {
                _orientation = Orientation.Portrait;
                Destroy(_landscapeBridge.gameObject);
                _selectedBridge = _portraitBridge;
            }
            
            _selectedBridge.Deactive();
            StartCoroutine(ReadInfoFile());
            
        }
        IEnumerator ReadInfoFile()
        {
            WWW www = new WWW(fileUrl);
            yield return www;

            // On a download error only an error is logged: nothing is parsed and _FetchGamePosters
            // never starts.
            if (string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.text);
                var fileText = new System.IO.StringReader(www.text);
                // A banner block has one value per line. In order: title, bundle, type (0 Promote,
                // 1 ComingSoon, 2 FreeCoin; any other value leaves the type as it was), repeat
                // count, repeat seconds, description, button text, the landscape, portrait and top
                // image URLs, the three market URLs, reward coins, reward id and a closing line. A
                // closing line starting with * ends the banners. Otherwise the next block is read
                // into the same BannerInfo, so the block kept is the one before the * line.
                while (true)
                {
                    var str = fileText.ReadLine();
                    if (str == null)
                        break;
                    banner.bannerTitle = str;
                    banner.bundle = fileText.ReadLine();
                    var scrollType = fileText.ReadLine();
                    if(scrollType == "0")
                        banner.bannerType = BannerInfo.Type.Promote;
                    else if (scrollType == "1")
                        banner.bannerType = BannerInfo.Type.ComingSoon;
                    else if (scrollType == "2")
                        banner.bannerType = BannerInfo.Type.FreeCoin;
                    if (scrollType == null)
                        break;
                    // Int32.Parse throws on a line that is not a number, which ends this coroutine
                    // before any game is read.
                    banner.repeat = System.Int32.Parse(fileText.ReadLine());
                    banner.repeatTime = System.Int32.Parse(fileText.ReadLine());
                    banner.bannerDesc = fileText.ReadLine();
                    banner.buttonText = fileText.ReadLine();
                    banner.imageUrl_landscape = fileText.ReadLine();
                    banner.imageUrl_portrait = fileText.ReadLine();
                    banner.imageUrl_topBanner = fileText.ReadLine();
                    banner.cafeUrl = fileText.ReadLine();
                    banner.myketUrl = fileText.ReadLine();
                    banner.baseUrl = fileText.ReadLine();
                    banner.rewardCoin = System.Int32.Parse(fileText.ReadLine());
                    banner.rewardID = fileText.ReadLine();


                    var close = fileText.ReadLine();
                    if (close.StartsWith("*"))
                        break;

                }

                // A game block holds: title, id, isNew ("1" means true), image URL, two market
                // URLs and isAvailable ("1" means true). Then comes a line that is either a *
                // separator or the button text, and after button text one more line is skipped.
                // Example: the lines T, x, 1, u, c, m, 0, * give a new, unavailable game with no
                // button text.
                while (true)
                {
                    var str = fileText.ReadLine();
                    if (str == null)
                        break;
                    GameInfo g = new GameInfo();
                    g.gameTitle = str;
                    g.id = fileText.ReadLine();
                    g.isNew = fileText.ReadLine() == "1";
                    g.imageUrl = fileText.ReadLine();
                    g.cafeUrl = fileText.ReadLine();
                    g.myketUrl = fileText.ReadLine();
                    g.isAvailable = fileText.ReadLine() == "1";
                    var close = fileText.ReadLine();
                    // If the text ends right after a game's fields, that game is still added and
                    // reading stops.
                    if (close == null)
                    {
                        if (!IsAppInstalled(g.id) && g.id != bundleID)
                            games.Add(g);
                        break;
                    }
                    if (!close.StartsWith("*"))
                    {
                        g.buttonText = close;
                        var emptyLine = fileText.ReadLine();
                    }
                    // Games that IsAppInstalled reports, or whose id equals bundleID exactly, are
                    // left out of the store.
                    if (!IsAppInstalled(g.id))
                    {
                        if (g.id != bundleID)
                            games.Add(g);
                    }
                }

                Debug.Log("games fetched.");
                
                seenGames = new int[games.Count];
                FetchGamePosters();
            }
            else
            {
                Debug.LogError("Reading file error:" + www.error);
            }
        }
        public void FetchGamePosters()
        {
            StartCoroutine(_FetchGamePosters());
        }
        IEnumerator _FetchGamePosters()
        {
            // Images are cached under persistentDataPath by the URL's file name alone. A cached
            // file with that name is loaded instead of downloading, so a changed image behind the
            // same file name is not fetched again.
            string fileUrl = Application.persistentDataPath + "/TelveRioAdsPoster/" +
                System.IO.Path.GetFileName(banner.getImageUrl(_orientation));

            string directory = System.IO.Path.GetDirectoryName(fileUrl);
            Debug.Log("directoryb: "+directory);
            if (!System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }
            if (System.IO.File.Exists(fileUrl))
            {
                WWW www = new WWW("file:///" + fileUrl);

                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    // A pivot of (0,0) puts the sprite's origin at its bottom-left corner, and the
                    // rect covers the whole texture.
                    banner.image = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.0f, 0.0f));
                    isBannerReady = true;
                    Debug.Log("Poster of game " + banner.bannerTitle + " fetched from local disk");
                }
                else
                {
                    Debug.Log("Error fetching file from local disk, game " + banner.bannerTitle + ", image url=" + fileUrl + " , error=" + www.error);
                }
            }
            else
            {
                WWW www = new WWW(banner.getImageUrl(_orientation));

                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    // A downloaded image is written to the cache as PNG bytes before use, whatever
                    // format the URL served.
                    SaveTextureToFile(www.texture, fileUrl);
                    banner.image = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.0f, 0.0f));
                    isBannerReady = true;
                    Debug.Log("Poster of game " + banner.bannerTitle + " fetched from internet");
                }
                else
                {
                    Debug.Log("Error fetching file from local disk, game " + banner.bannerTitle + ", image url=" + fileUrl + " , error=" + www.error);
                }
            }

            // The store's top image takes the same cache-or-download path, using the top banner
            // URL, which ignores orientation. Either image loading sets isBannerReady.
            string fileUrlb = Application.persistentDataPath + "/TelveRioAdsPoster/" +
                System.IO.Path.GetFileName(banner.getImageUrl(_orientation,true));

            string directoryb = System.IO.Path.GetDirectoryName(fileUrlb);
            Debug.Log("directoryb: " + directoryb);
            if (!System.IO.Directory.Exists(directoryb))
            {
                System.IO.Directory.CreateDirectory(directoryb);
            }
            if (System.IO.File.Exists(fileUrlb))
            {
                WWW www = new WWW("file:///" + fileUrlb);

                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    banner.topImage = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.0f, 0.0f));
                    isBannerReady = true;
                    Debug.Log("Poster of game " + banner.bannerTitle + " fetched from local disk");
                }
                else
                {
                    Debug.Log("Error fetching file from local disk, game " + banner.bannerTitle + ", image url=" + fileUrlb + " , error=" + www.error);
                }
            }
            else
            {
                WWW www = new WWW(banner.getImageUrl(_orientation,true));

                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    SaveTextureToFile(www.texture, fileUrlb);
                    banner.topImage = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.0f, 0.0f));
                    isBannerReady = true;
                    Debug.Log("Poster of game " + banner.bannerTitle + " fetched from internet");
                }
                else
                {
                    Debug.Log("Error fetching file from local disk, game " + banner.bannerTitle + ", image url=" + fileUrlb + " , error=" + www.error);
                }
            }
            Debug.Log("banner is " + banner.bundle + " , bundle is : " + bundleID + ", result: " + (banner.bundle == bundleID));
            // A banner that promotes this app itself is never shown, even when its images loaded.
            if (banner.bundle == bundleID)
            {
                isBannerReady = false;
            }

            // Game posters load one after another, each waiting for the previous request, into a
            // separate cache folder. loadedGames collects the indices of those that succeeded.
            for (int i = 0; i < games.Count; i++)
            {
                if (games[i].id.ToLower() == bundleID)
                    continue;
                string fileUrl2 = Application.persistentDataPath + "/TelveRioAds/" +
                    System.IO.Path.GetFileName(games[i].imageUrl);

                var directory2 = System.IO.Path.GetDirectoryName(fileUrl2);
                if (!System.IO.Directory.Exists(directory2))
                {
                    System.IO.Directory.CreateDirectory(directory2);
                }
                if (System.IO.File.Exists(fileUrl2))
                {
                    WWW www = new WWW("file:///" + fileUrl2);

                    yield return www;
                    if (string.IsNullOrEmpty(www.error))
                    {
                        games[i].image = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.0f, 0.0f));
                        loadedGames.Add(i);
                        Debug.Log("Poster of game " + games[i].gameTitle + " fetched from local disk");
                    }
                    else
                    {
                        Debug.Log("Error fetching file from local disk, game " + games[i].gameTitle + ", image url=" + fileUrl2 + " , error=" + www.error);
                    }
                }
                else
                {
                    WWW www = new WWW(games[i].imageUrl);

                    yield return www;
                    if (string.IsNullOrEmpty(www.error))
                    {
                        SaveTextureToFile(www.texture, fileUrl2);
                        games[i].image = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.0f, 0.0f));
                        loadedGames.Add(i);
                        Debug.Log("Poster of game " + games[i].gameTitle + " fetched from internet");
                    }
                    else
                    {
                        Debug.Log("Error fetching file from local disk, game " + games[i].gameTitle + ", image url=" + fileUrl2 + " , error=" + www.error);
                    }
                }
            }
            // isReady and OnReady come after every poster has been tried, whether or not each one
            // succeeded.
            isReady = true;
            if (isReady)
            {
                if (OnReady != null)
                    OnReady();
            }
        }



        void SaveTextureToFile(Texture2D texture, string fileName)
        {
            // Encode texture into PNG
            var bytes = texture.EncodeToPNG();


            // FileMode.Create replaces any existing file of that name.
            System.IO.FileStream _FileStream = System.IO.File.Open(fileName, System.IO.FileMode.Create);
            System.IO.BinaryWriter _BinaryWriter = new System.IO.BinaryWriter(_FileStream);

            _BinaryWriter.Write(bytes);

            _FileStream.Close();
        }

        public static bool IsAppInstalled(string bundleID)
        {
            

            return false;

        }

        public void OnBannerLinkClick()
        {
            // Promote and ComingSoon open the banner's page in the market chosen by _market, while
            // FreeCoin pays out once per rewardID.
            switch (banner.bannerType)
            {
                case BannerInfo.Type.Promote:
                case BannerInfo.Type.ComingSoon:
                    switch (_market)
                    {
                        case Market.Cafe:
                            Application.OpenURL(banner.cafeUrl);
                            break;
                        case Market.Myket:
                            Application.OpenURL(banner.myketUrl);
                            break;
                        case Market.Other:
                            Application.OpenURL(banner.baseUrl);
                            break;
                        default:
                            return;
                    }
                    break;
                case BannerInfo.Type.FreeCoin:
                    // The claim is stored even when no handler is subscribed to OnRewardCoin, so
                    // those coins are not offered again.
                    if (!banner.IsClaimed())
                    {
                        if (OnRewardCoin != null)
                            OnRewardCoin(banner.rewardCoin);

                        banner.Claim();
                    }
                    break;
                default:
                    break;
            }
        }
    }

    [System.Serializable]
    public class GameInfo
    {
        public string gameTitle;
        public string imageUrl;
        public string cafeUrl;
        public string myketUrl;
        public string buttonText;
        public bool isAvailable;
        public bool isNew;
        public string id;

        public Sprite image;

        
        public void OpenURL(PromoteSystem.Market market)
        {
            // An unavailable game ignores clicks. Market.Other opens cafeUrl, the same page as
            // Market.Cafe.
            if (!isAvailable)
                return;
            switch (market)
            {
                case PromoteSystem.Market.Cafe:
                    Application.OpenURL(cafeUrl);
                    return;
                case PromoteSystem.Market.Myket:
                    Application.OpenURL(myketUrl);
                    return;
                case PromoteSystem.Market.Other:
                    Application.OpenURL(cafeUrl);
                    return;
                default:
                    return;
            }
        }
    }
    [System.Serializable]
    public class BannerInfo
    {
        public enum Type { Promote, ComingSoon, FreeCoin};
        public Sprite image;
        public Sprite topImage;
        public string bannerTitle;
        public string bundle;
        public Type bannerType;
        public int repeat;
        public int repeatTime;
        public string bannerDesc;
        public string buttonText;
        public string imageUrl_landscape;
        public string imageUrl_portrait;
        public string imageUrl_topBanner;

        public string cafeUrl;
        public string myketUrl;
        public string baseUrl;
        
        public int rewardCoin;
        public string rewardID;

        /// <summary>
        /// ShowCount is kept in PlayerPrefs under the banner title plus a suffix. It carries across
        /// runs and is shared by banners with the same title, while LastTimeShowed lives only in
        /// memory, where 0 means not shown yet in this run.
        /// </summary>
        public int ShowCount
        {
            get
            {
                return PlayerPrefs.GetInt(bannerTitle + "showCount");
            }
            set
            {
                PlayerPrefs.SetInt(bannerTitle + "showCount", value);
            }
        }
        public float LastTimeShowed;
        /// <summary>
        /// An unclaimed FreeCoin banner always passes. Otherwise, repeat 0 means no limit on shows
        /// and repeatTime 0 means no wait, with Time.time counting seconds since the game started.
        /// Example: with repeat 3 and repeatTime 60, a banner shown at t=10 is refused until t=70,
        /// and refused for good once ShowCount reaches 3.
        /// </summary>
        public bool CanShow()
        {
            if (bannerType == Type.FreeCoin && !IsClaimed())
                return true;

            if (repeat > 0 && ShowCount >= repeat)
                return false;
            if (LastTimeShowed != 0 && repeatTime != 0 && Time.time < LastTimeShowed + repeatTime)
                return false;

            return true;
        }
        public void SetShow()
        {
            ShowCount++;
            LastTimeShowed = Time.time;
        }

        /// <summary>
        /// top selects the top banner URL whatever the orientation; any other orientation value
        /// falls back to landscape.
        /// </summary>
        public string getImageUrl(PromoteSystem.Orientation o , bool top = false)
        {
            if (top)
                return imageUrl_topBanner;
            switch (o)
            {
                case PromoteSystem.Orientation.Portrait:
                    return imageUrl_portrait;
                case PromoteSystem.Orientation.Landscape:
                    return imageUrl_landscape;
                default:
                    return imageUrl_landscape;
            }
        }

        public bool IsClaimed()
        {
            // Claims are keyed by rewardID plus a suffix, so a new rewardID in the list file can
            // be claimed again.
            return PlayerPrefs.GetInt(rewardID + "cla") == 1;
        }

        public void Claim()
        {
            PlayerPrefs.SetInt(rewardID + "cla", 1);
        }

    }
}
