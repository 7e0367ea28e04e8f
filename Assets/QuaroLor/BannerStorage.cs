/*
 * Keeps banner metadata split into static and video lists, downloads their images and videos into
 * PictureCache through coroutines, and picks which banner to show next. Selection draws a campaign
 * priority at random, weighted by the priority value, among the campaigns the candidate banners
 * belong to. It then returns the candidate with the smallest show timestamp. Each show stamps the
 * chosen banner and rewrites every timestamp to PlayerPrefs. PutBannerMetadata must run first,
 * because it fills the lists and restores saved timestamps before anything is chosen.
 */
namespace QuaroLor
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Newtonsoft.Json;
    using UnityEngine;

    internal class BannerStorage
    {
        /// <summary>
        /// PlayerPrefs key under which the id-to-timestamp JSON object is kept between sessions.
        /// </summary>
        private const string ShowCounterKey = "quarolor.show_counters";
        /// <summary>
        /// Starts empty so selection before PutBannerMetadata finds no campaigns instead of hitting
        /// null.
        /// </summary>
        private CampaignStorage _campaignStorage = new CampaignStorage(new Campaign[0]);
        private IList<BannerInfo> _staticBanners = new List<BannerInfo>();
        private IList<BannerInfo> _videoBanners = new List<BannerInfo>();
        
        /// <summary>
        /// Replaces both lists, so BannerInfo objects from an earlier call and their in-memory
        /// timestamps are dropped. Saved timestamps are reloaded from PlayerPrefs before any
        /// download starts.
        /// </summary>
        public void PutBannerMetadata(IEnumerable<BannerInfo> infos, CampaignStorage campaignStorage)
        {
            // A banner counts as video only when VideoFilename is set; VideoUrl is not checked
            // here.
            _staticBanners = infos.Where(bi => bi.VideoFilename == null).ToList();
            _videoBanners = infos.Where(bi => bi.VideoFilename != null).ToList();
            _campaignStorage = campaignStorage;
            LoadTimestamps();

            // Video banners get their pictures fetched too. The three coroutines run side by side,
            // each handling its list one request at a time.
            QuaroLorMain.Instance.StartCoroutine(this.DownloadPictures(_staticBanners));
            QuaroLorMain.Instance.StartCoroutine(this.DownloadPictures(_videoBanners));
            QuaroLorMain.Instance.StartCoroutine(this.DownloadVideo(_videoBanners));
        }

        private IEnumerator DownloadVideo(IEnumerable<BannerInfo> videos)
        {
            foreach (var banner in videos)
            {
                // Banners without a video URL are skipped, and so are videos whose file
                // PictureCache already holds.
                if (string.IsNullOrEmpty(banner.VideoUrl))
                {
                    continue;
                }
                
                if (string.IsNullOrEmpty(banner.VideoUrl) == false &&
                    PictureCache.GetPathByFilename(banner.VideoFilename) == null)
                {
                    var url = BannerRequestBuilder.GetStaticUrl(banner.VideoUrl);
                    Debug.Log("[Banner] Downloading banner video from: " + url);
                    var wwwVid = new WWW(url);
                    // Waits for the request to finish before moving to the next banner, so one
                    // failure only logs and the loop continues.
                    yield return wwwVid;

                    if (string.IsNullOrEmpty(wwwVid.error) == false)
                    {
                        Debug.LogWarning("Can't download video: " + wwwVid.error);
                    }
                    else if (wwwVid.bytes == null)
                    {
                        Debug.LogWarning("Video was downloaded but is null");
                    }
                    else
                    {
                        PictureCache.PutVideoWithFilename(banner.VideoFilename, wwwVid.bytes);
                        Debug.Log("Video successfully downloaded");
                    }
                }
            }
        }
        
        private IEnumerator DownloadPictures(IEnumerable<BannerInfo> banners)
        {            
            foreach (var banner in banners)
            {
                if (string.IsNullOrEmpty(banner.ImageUrl)) continue;
                // A cached file by this name prevents a new download, even if the URL has since
                // changed.
                if (PictureCache.GetPathByFilename(banner.ImageFilename) != null) continue;
                
                var url = BannerRequestBuilder.GetStaticUrl(banner.ImageUrl);
                Debug.Log("[Banner] Downloading banner picture from: " + url);
                var wwwPic = new WWW(url);
                yield return wwwPic;
    
                if (string.IsNullOrEmpty(wwwPic.error) == false)
                {
                    Debug.LogWarning("[Banner] Can't download picture: " + wwwPic.error);
                }
                else if (wwwPic.texture == null)
                {
                    Debug.LogWarning("[Banner] Picture was downloaded but is null");
                }
                else
                {
                    Debug.Log("[Banner] Picture successfully downloaded");
                    PictureCache.PutTextureWithFilename(banner.ImageFilename, wwwPic.texture);
                }
            }
        }

        /// <summary>
        /// Stamping the chosen banner with the current time moves it behind all others in the
        /// oldest-first order. Saving right away keeps that rotation across restarts.
        /// </summary>
        public Banner GetBannerToShow()
        {
            var mostRelevantBanner = FindMostRelevantBanner();
            
            if (mostRelevantBanner == null) return null;

            mostRelevantBanner.ShowTimestamp = DateTime.Now.ToUnixTimestamp();
            SaveTimestamps();
            
            return new Banner(mostRelevantBanner);
        }
        
        public Banner GetVideoToShow()
        {
            var mostRelevantVideo = FindMostRelevantVideo();

            if (mostRelevantVideo == null) return null;

            mostRelevantVideo.ShowTimestamp = DateTime.Now.ToUnixTimestamp();
            SaveTimestamps();
            
            return new Banner(mostRelevantVideo);
        }

        public Banner GetVideoOrBannerToShow()
        {
            var mostRelevantBannerOrVideo = FindMostRelevantVideoOrBanner();

            if (mostRelevantBannerOrVideo == null) return null;

            mostRelevantBannerOrVideo.ShowTimestamp = DateTime.Now.ToUnixTimestamp();
            SaveTimestamps();
            
            return new Banner(mostRelevantBannerOrVideo);
        }

        /// <summary>
        /// Runs the same selection without stamping or saving, but still consumes a random draw.
        /// </summary>
        public bool HasVideoToShow()
        {
            return FindMostRelevantVideo() != null;
        }

        public bool HasBannerToShow()
        {
            return FindMostRelevantBanner() != null;
        }
        
        public bool HasVideoOrBannerToShow()
        {
            return FindMostRelevantVideoOrBanner() != null;
        }
        
        private BannerInfo FindMostRelevantVideoOrBanner()
        {
            // Both lists are combined, so static and video banners compete in one priority draw
            // and one oldest-first choice.
            var allBanners = _staticBanners.Union(_videoBanners).ToList();
            var pickedPriority = PickRandomWeighedBannerPriority(allBanners, _campaignStorage);
            var possibleBanners = PossibleBannersToShow(allBanners, pickedPriority);
            return FindOldestLoadedBanner(possibleBanners);
        }
        
        private BannerInfo FindMostRelevantBanner()
        {
            var pickedPriority = PickRandomWeighedBannerPriority(_staticBanners, _campaignStorage);
            var possibleBanners = PossibleBannersToShow(_staticBanners, pickedPriority);
            return FindOldestLoadedBanner(possibleBanners);
        }
        
        private BannerInfo FindMostRelevantVideo()
        {
            var pickedPriority = PickRandomWeighedBannerPriority(_videoBanners, _campaignStorage);
            var possibleBanners = PossibleBannersToShow(_videoBanners, pickedPriority);
            return FindOldestLoadedBanner(possibleBanners);
        }

        /// <summary>
        /// Keeps only banners whose CampaignId belongs to a campaign with exactly the drawn
        /// priority. Banners whose campaign is not in the storage are never returned.
        /// </summary>
        private List<BannerInfo> PossibleBannersToShow(IList<BannerInfo> banners, int pickedPriority)
        {
            var pickedCampaignsIds = _campaignStorage.Campaigns.Where(c => c.Priority == pickedPriority).Select(c => c.Id).ToList();
            return banners.Where(x => pickedCampaignsIds.Contains(x.CampaignId)).ToList();
        }

        /// <summary>
        /// The weight of each distinct priority equals its value. For priorities [3, 1] the sum is
        /// 4 and the draw is 0 to 3. Draws 0 to 2 pick 3. Draw 3 reduces to 0 after subtracting 3,
        /// which is below 1, so it picks 1. When no campaign matches, the list is empty, the loop
        /// never runs, and 1 is returned.
        /// </summary>
        private int PickRandomWeighedBannerPriority(IEnumerable<BannerInfo> banners, CampaignStorage campaignStorage)
        {
            var pickedPriority = 1;
            var allBannersCampaignsIds = banners.Select(bi => bi.CampaignId).ToList();
            // Distinct means two campaigns sharing a priority add its weight only once.
            var priorities = campaignStorage.Campaigns.Where(c => allBannersCampaignsIds.Contains(c.Id)).Select(x => x.Priority).Distinct().ToList();
            
            var draw = UnityEngine.Random.Range(0, priorities.Sum());
            for (int i = 0; i < priorities.Count; i++)
            {
                if (draw < priorities[i])
                {
                    pickedPriority = priorities[i];
                    break;
                }
                draw -= priorities[i];
            }
            return pickedPriority;
        }
        
        /// <summary>
        /// Returns the banner with the smallest ShowTimestamp. On ties the first one met wins, and
        /// an empty input yields null.
        /// </summary>
        private BannerInfo FindOldestLoadedBanner(IEnumerable<BannerInfo> banners)
        {
            BannerInfo oldest = null;
            foreach (var info in banners)
            {
                if (oldest == null || info.ShowTimestamp < oldest.ShowTimestamp)
                {
                    oldest = info;
                }
            }
            return oldest;
        }

        private void SaveTimestamps()
        {
            // Both lists are written in one call, because each save replaces the whole stored
            // entry.
            SaveTimestamps(_staticBanners.Concat(_videoBanners).ToList());
        }

        /// <summary>
        /// Rewrites the whole entry from the current lists only, so ids not in them are dropped.
        /// The output is "id":timestamp pairs inside braces, which LoadTimestamps parses as JSON.
        /// </summary>
        private void SaveTimestamps(IList<BannerInfo> banners)
        {
            var sb = new StringBuilder("{");
            for (int i = 0; i < banners.Count; i++)
            {
                if (i > 0) sb.Append(",");
                // JsonConvert.ToString quotes and escapes the id so it forms a valid JSON key. Ids
                // "a" and "b" with timestamps 10 and 20 give {"a":10,"b":20}.
                sb.Append(JsonConvert.ToString(banners[i].Id)).Append(":").Append(banners[i].ShowTimestamp);
            }

            sb.Append("}");
            PlayerPrefs.SetString(ShowCounterKey, sb.ToString());
            // Forces the write to disk instead of waiting for the application to quit.
            PlayerPrefs.Save();
        }

        private void LoadTimestamps()
        {
            LoadTimestamps(_staticBanners);
            LoadTimestamps(_videoBanners);
        }
        /// <summary>
        /// Runs once per list, and each run reads and parses the whole stored entry again.
        /// </summary>
        private void LoadTimestamps(IList<BannerInfo> banners)
        {
            var rawStorage = PlayerPrefs.GetString(ShowCounterKey);
            if (string.IsNullOrEmpty(rawStorage))
            {
                return;
            }

            // Numeric values are read as strings here and parsed below.
            var banTimestamp = JsonConvert.DeserializeObject<Dictionary<string, string>>(rawStorage);
            foreach (var banner in banners)
            {
                if (!banTimestamp.ContainsKey(banner.Id)) continue;
                try
                {
                    // A value that does not parse as an Int32 lands in the empty catch and leaves
                    // that banner's timestamp as it was.
                    banner.ShowTimestamp = Int32.Parse(banTimestamp[banner.Id]);
                }
                catch (Exception e)
                {
                }
            }
        }
    }
}
