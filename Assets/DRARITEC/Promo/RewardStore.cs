/*
 * Persists granted rewards as one JSON list under a single ZPlayerPrefs key. The list is static,
 * so every RewardStore shares it, and creating a store reloads it from prefs. RewardsAdd appends
 * to the list and rewrites all of it, while DeleteRewards clears the key, saves and reloads.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;


namespace DRARITEC.Promo {
    public class RewardStore {
        private const string PromocodesPrefsKey = "DRARITEC.Promo_promoContent_uilgf";
        /// <summary>
        /// Because this list is static, a new instance replaces the list that existing instances
        /// return from GetRewards.
        /// </summary>
        private static List<Reward> _rewardStoreList;

        private RewardStore() {
            _rewardStoreList = LoadRewards();
        }

        public static RewardStore CreateRewardStoreFromSave()
        {
            return new RewardStore();
        }

        public static void DeleteRewards() {
            Debug.Log("[DRARITECPromocodes] Reset promocode");
            ZPlayerPrefsDeleteKey(PromocodesPrefsKey);
            ZPlayerPrefs.Save();
            _rewardStoreList = LoadRewards();
        }

        public IEnumerable<Reward> GetRewards() {
            return _rewardStoreList;
        }

        public void RewardsAdd(Reward rewardReward) {
            // The whole list is serialized on every add, so the stored JSON matches the in-memory
            // list after each call.
            _rewardStoreList.Add(rewardReward);
            string json = JsonConvert.SerializeObject(_rewardStoreList);
            ZPlayerPrefs.SetString(PromocodesPrefsKey, json);
        }

        private static List<Reward> LoadRewards() {
            var content = ZPlayerPrefs.GetString(PromocodesPrefsKey);
            return content.Length > 0 ?
                   JsonConvert.DeserializeObject<List<Reward>>(content) :
                   new List<Reward>();
        }

        private static void ZPlayerPrefsDeleteKey(string key)
        {
            ZPlayerPrefs.SetString(key, null);
        }
    }
}
