/*
 * Maps promo-code rewards to unlockable content names, read from a semicolon-separated text
 * resource, and reports which content the activated rewards unlock. Awake loads the table, and
 * Start subscribes to the promo system's activation event. Each activation is forwarded as the
 * content names listed for that reward id. Each row holds a content name and then a reward id, and
 * rows whose id is "Reward" are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Crafties.InApp;
using DRARITEC.Promo;
using DRARITEC.Unity;
using UnityDI.SceneObjectBinding;
using UnityEngine;

public class PromoContentProvider : SceneObject
{
    private InAppInfo[] _rewardsInfos;

    private readonly string _rewardsInfo = "Config/Generated/rewardsInfo";

    private void LoadInApp()
    {
        // Resources.Load returns null for a missing asset and textAsset.text would then throw, so
        // the resource must exist at this path.
        var textAsset = Resources.Load(_rewardsInfo) as TextAsset;
        var reader = new System.IO.StringReader(textAsset.text);

        using (reader)
        {
            // The first line is read and discarded; the loop's next ReadLine starts at the second
            // row.
            var line = reader.ReadLine();
            var exceptId = _REWARDREWARD;
            var rewardsInfos = new List<InAppInfo> ();
            while ((line = reader.ReadLine()) != null)
            {
                // Column 0 is the content name and column 1 the reward id, so "Car;Promo1" gives
                // PurchaseObj "Car" and id "Promo1". A row with fewer than two columns throws.
                var values = line.Split(_Semicolon);
                if (values[_RewardsInfoNameIndex] != exceptId)
                {
                    rewardsInfos.Add(
                        new InAppInfo()
                        {
                            PurchaseObj = values[_RewardsObjNameIndex],
                            PurchaseIdendificator = values[_RewardsInfoNameIndex]
                        });
                }
            }

            _rewardsInfos = rewardsInfos.ToArray();
        }
    }

    public override void Awake()
    {
        base.Awake();
        
        this.LoadInApp();
    }
    
    private void Start()
    {
        DRARITECPromocodesMain.Instance.ActivationSucceeded += this.OnActivationSucceeded;
    }

    private void OnDestroy()
    {
        DRARITECPromocodesMain.Instance.ActivationSucceeded -= this.OnActivationSucceeded;
    }

    private void OnActivationSucceeded(Reward reward)
    {
        // Several rows may share an id, so one reward can unlock several contents; an id with no
        // rows gives an empty array.
        var hhh = _rewardsInfos.Where((inApp) => inApp.PurchaseIdendificator == reward.Id).Select((inap) => inap.PurchaseObj).ToArray();
        if (this.OnActivationSuccess != null) this.OnActivationSuccess(hhh);
    }

    public IEnumerable<string> GetUnlockedContent()
    {
        var rewards = DRARITECPromocodesMain.Instance.GetRewards().Select(r => r.Id).ToList();
        var unlockedReward = new List<string>();
        
        foreach (var id in rewards)
        {
            unlockedReward.AddRange(_rewardsInfos.Where((inap)=>inap.PurchaseIdendificator == id).Select((inap)=>inap.PurchaseObj).ToList());        
        }

        // Distinct removes content that more than one active reward unlocks.
        return unlockedReward.Distinct().ToList();
    }

    public bool IsUnlocked(string promoContent)
    {
        // The table is null until Awake has loaded it.
        if (_rewardsInfos == null)
        {
            return false;
        }
        
        // Only the first row naming this content is checked, so content listed under several
        // reward ids counts as unlocked only through the first id.
        var reward = _rewardsInfos.FirstOrDefault((inApp) => inApp.PurchaseObj == promoContent);
        if (reward != null)
        {
            var rewards = DRARITECPromocodesMain.Instance.GetRewards().Select(r => r.Id).ToList();
            if (rewards.Contains(reward.PurchaseIdendificator))
            {
                return true;
            }
        }

        return false;
    }

    public event Action<string[]> OnActivationSuccess;

    const int _RewardsObjNameIndex = 0;
    const int _RewardsInfoNameIndex = 1;
    const string _REWARDREWARD = "Reward";
    const char _Semicolon = ';';
}
