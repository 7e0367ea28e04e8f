/*
 * A coroutine waits until the network is reachable, fetches the banner JSON and parses it twice,
 * once for banners and once for campaigns. The campaigns are wrapped in a CampaignStorage and
 * handed with the banners to BannerStorage.PutBannerMetadata. A network error or a failed parse
 * ends the coroutine without touching the storage.
 */
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;
using UnityEngine;

namespace QuaroLor
{
  internal static class BannerInfoDownloader
  {
    public static IEnumerator DownloadBannerInfo(BannerStorage storage)
    {
      while (Application.internetReachability == NetworkReachability.NotReachable)
      {
        Debug.Log($"[Banner] Internet is not reachable");
        yield return new WaitForSeconds(30);
      }

      var url = BannerRequestBuilder.GetBannersUrl();
      Debug.Log($"[Banner] Getting banners info from url: {url}");
      var www = new WWW(url);
      yield return www;

      // Проверка на ошибки. Если все ок, то парсим и сохраняем данные
      if (!string.IsNullOrEmpty(www.error))
      {
        Debug.LogWarning($"Can't get banner data: {www.error} from url: {www.url}");
        yield break;
      }
      Debug.Log($"[Banner] Banner data downloaded: {www.text}");

      // Both parsers read the same text independently; either returning null aborts the update.
      var banners = ParseBannerInfos(www.text);
      var campaigns = ParseCampaignInfos(www.text);
      if (banners == null || campaigns == null)
      {
        yield break;
      }
      var campaignStorage = new CampaignStorage(campaigns);

      storage.PutBannerMetadata(banners, campaignStorage);
    }

    private static IEnumerable<BannerInfo> ParseBannerInfos(string text)
    {
      var result = new List<BannerInfo>();

      // заполнить list
      BannersObject data;
      try
      {
        data = JsonConvert.DeserializeObject<BannersObject>(text);
        // The log line dereferences Banners, so a response without a "banners" key throws here and
        // counts as a failed parse.
        Debug.Log($"[Banner] Received {data.Banners.Count} banners info");
      }
      catch (System.Exception e)
      {
        Debug.LogWarning($"[Banner] Can't get banner info from json :" + e);
        return null;
      }

      // Only the dictionary values are kept; the string keys are dropped.
      foreach (var item in data.Banners)
      {
        try
        {
          result.Add(item.Value);
        }
        catch (System.Exception e)
        {
          Debug.LogWarning($"[Banner] Invalid banner item: " + e);
        }
      }

      return result;
    }

    private static IEnumerable<Campaign> ParseCampaignInfos(string text)
    {
      var result = new List<Campaign>();

      // заполнить list
      BannersObject data;
      try
      {
        data = JsonConvert.DeserializeObject<BannersObject>(text);
        // Likewise, a missing "campaigns" array throws inside the try and the method returns null.
        Debug.Log($"[Banner] Received {data.Campaigns.Length} campaign info");
      }
      catch (System.Exception e)
      {
        Debug.LogWarning($"[Banner] Can't get campaign info from json :" + e);
        return null;
      }

      foreach (var campaign in data.Campaigns)
      {
        try
        {
          result.Add(campaign);
        }
        catch (System.Exception e)
        {
          Debug.LogWarning($"[Banner] Invalid campaign item: " + e);
        }
      }

      return result;
    }
  }
}
