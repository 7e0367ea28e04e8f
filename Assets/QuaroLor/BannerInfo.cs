/*
 * JSON model of the banner server's response, read with Newtonsoft.Json. BannersObject is the top
 * level: a status flag, a count, banners keyed by string and an array of campaigns. BannerInfo
 * holds one banner's links and campaign, and Campaign pairs an id with a priority.
 */
using System.IO;
using Newtonsoft.Json;

namespace QuaroLor
{
  internal class BannersObject
  {
    [JsonProperty(PropertyName = "status")]
    public bool Status { get; set; }

    [JsonProperty(PropertyName = "count")]
    public int Count { get; set; }

    [JsonProperty(PropertyName = "banners")]
    public System.Collections.Generic.Dictionary<string, BannerInfo> Banners { get; set; }

    [JsonProperty(PropertyName = "campaigns")]
    public Campaign[] Campaigns;
  }

  public class BannerInfo
  {
    [JsonProperty(PropertyName = "id")]
    public string Id { get; set; }

    [JsonProperty(PropertyName = "type")]
    public string Type { get; set; }

    [JsonProperty(PropertyName = "image")]
    public string ImageUrl { get; set; }

    [JsonProperty(PropertyName = "video")]
    public string VideoUrl { get; set; }

    [JsonProperty(PropertyName = "link")]
    public string Url { get; set; }

    [JsonProperty(PropertyName = "campaign_id")]
    public string CampaignId { get; set; }

    public string ImageFilename => Path.GetFileName(ImageUrl);

    public string VideoFilename => Path.GetFileName(VideoUrl);

    public long ShowTimestamp { get; set; }
  }


  internal class Campaign
  {
    [JsonProperty(PropertyName = "id")]
    public string Id { get; set; }

    [JsonProperty(PropertyName = "priority")]
    public int Priority { get; set; }
  }
}
