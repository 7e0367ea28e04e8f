/*
 * Serializable pairing of a game content name with a store product identifier.
 */
using System;
using UnityEngine;

namespace DRARITEC.Crafties.InApp
{
    [Serializable]
    public class InAppInfo
    {
        public string PurchaseObj;
        public string PurchaseIdendificator;   
    }
}
