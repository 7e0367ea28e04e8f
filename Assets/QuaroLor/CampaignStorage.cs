using System.Collections.Generic;

namespace QuaroLor
{
  /// <summary>
  /// The campaigns received with the banner list.
  /// </summary>
  internal class CampaignStorage
  {
    public CampaignStorage(IEnumerable<Campaign> campaigns)
    {
      Campaigns = campaigns;
    }

    public IEnumerable<Campaign> Campaigns { get; private set; }
  }
}
