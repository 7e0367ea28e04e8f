/*
 * Reads item data from a JSON resource on the first query and answers lookups by item id.
 */
namespace DRARITEC.Crafties.Config
{
    using System.IO;
    using DRARITEC.Unity;
    using Newtonsoft.Json;
    using System.Linq;
    using UnityEngine;
    using System.Collections.Generic;

    public class ItemsConfig: IItemsConfig
    {
        private class MainConfig
        {
            public Dictionary<string, ItemInfo> ItemInfos;
        }
        
        private const string Path = "Config/MainConfig";
        private MainConfig _mainConfig;

        public ItemsConfig()
        {
        }
        
        /// <summary>
        /// TypeNameHandling.All lets type names inside the JSON choose the concrete types that are
        /// created.
        /// </summary>
        private void Load()
        {
            var resourceReader = new ResourceReader();
            using (var text= resourceReader.OpenFile(Path))
            {
                _mainConfig = JsonUtils.GetObjectFromJson<MainConfig>(text.ReadToEnd(), TypeNameHandling.All);
            }
        }
        
        /// <summary>
        /// An unknown id logs an error and returns a new placeholder with an empty CantBePlacedAt,
        /// so callers never get null.
        /// </summary>
        public ItemInfo GetItemInfo(string itemId)
        {
            if(null == _mainConfig)
                Load();
            ItemInfo itemInfo;
            if (!_mainConfig.ItemInfos.TryGetValue(itemId, out itemInfo))
            {
                Debug.LogError("Can't find info for object \"" + itemId + "\"");
                return new ItemInfo {CantBePlacedAt = new string[0]};
            }
            return itemInfo;
        }

        /// <summary>
        /// True when any item's Interactions map has this id as a key.
        /// </summary>
        public bool IsItemUsingAsSubject(string itemId)
        {
            if(null == _mainConfig)
                Load();
            return _mainConfig.ItemInfos
                .Values.Any(info => info.Interactions.ContainsKey(itemId));
        }
    }
}
