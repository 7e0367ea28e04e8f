// Stands in for the SDK's Java in-app classes (com.valrevik.inapp) over a store that answers unpaid unless a test says otherwise.
// The store keeps the purchases with the stand-in account, in a file outside the app's data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using UnityEngine;

namespace Stubs.JavaSdk
{
    public sealed class InAppManager
    {
        /// <summary>Test hook: the store takes payment for the next purchase it charges (then false again); unpaid, a purchase is cancelled.</summary>
        public static volatile bool NextPurchasePaid;

        /// <summary>The account's non-consumables, one product id a line: the setting STORE_ACCOUNT_FILE, or a file under the temp folder.</summary>
        static string AccountFile =>
            Environment.GetEnvironmentVariable("STORE_ACCOUNT_FILE") ?? Path.Combine(Path.GetTempPath(), "UnityStandIn", "StoreAccount.txt");
        static readonly object Account = new object();

        /// <summary>Test hook: the account's purchases are forgotten.</summary>
        public static void ClearAccount() { lock (Account) if (File.Exists(AccountFile)) File.Delete(AccountFile); }

        static List<string> Owned() => File.Exists(AccountFile) ? File.ReadAllLines(AccountFile).ToList() : new List<string>();

        volatile Product[] _products;
        AndroidJavaProxy _purchaseListener;
        int _orders;

        /// <summary>Loads the catalogue from {url}/api/apps/{appId}/products.</summary>
        public void init(string publicKey, AndroidJavaProxy purchaseListener, AndroidJavaProxy taskListener)
        {
            _purchaseListener = purchaseListener;
            Java.Background(() =>
            {
                try
                {
                    using (var doc = JsonDocument.Parse(Java.GetString(SdkMain.ApiUrl("products"))))
                        _products = doc.RootElement.EnumerateArray().Select(p => new Product(p)).ToArray();
                }
                catch (System.Exception e)
                {
                    taskListener.JavaCall("onTaskFailed", e.Message);
                    return;
                }
                taskListener.JavaCall("onTaskSucceeded");
            });
        }

        /// <summary>Null until init has loaded the catalogue.</summary>
        public Product[] getProducts() { return _products; }

        /// <summary>The account's purchases among the catalogue init loaded.</summary>
        public Product[] getPurchasedNonConsumables()
        {
            List<string> owned;
            lock (Account) owned = Owned();
            return (_products ?? new Product[0]).Where(p => owned.Contains(p.getProductId())).ToArray();
        }

        public void launchPurchaseFlow(Product product, string developerPayload)
        {
            var listener = _purchaseListener;
            Java.Background(() =>
            {
                bool owned, paid = false;
                lock (Account)
                {
                    owned = Owned().Contains(product.getProductId());
                    if (!owned && (paid = NextPurchasePaid))
                    {
                        NextPurchasePaid = false;
                        if (!product.isConsumable())
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(AccountFile));
                            File.AppendAllLines(AccountFile, new[] { product.getProductId() });
                        }
                    }
                }
                if (owned) listener.JavaCall("onPurchaseFailed", product, "Item already owned");
                else if (!paid) listener.JavaCall("onPurchaseCancelled", product);
                else listener.JavaCall("onPurchaseSucceeded", product, new Purchase(product, "GPA.0000-" + Interlocked.Increment(ref _orders), developerPayload));
            });
        }
    }

    /// <summary>A store product: {id,title,consumable,description,content} from the backend, priced by the store (0.99 USD unless "price" is given).</summary>
    public sealed class Product
    {
        readonly string _id, _title, _description;
        readonly bool _consumable;
        readonly float _price;
        readonly Dictionary<string, string> _content;

        internal Product(JsonElement json)
        {
            JsonElement value;
            _id = json.GetProperty("id").GetString();
            _title = json.GetProperty("title").GetString();
            _consumable = json.GetProperty("consumable").GetBoolean();
            _description = json.TryGetProperty("description", out value) ? value.GetString() : "";
            _price = json.TryGetProperty("price", out value) ? value.GetSingle() : 0.99f;
            if (json.TryGetProperty("content", out value) && value.ValueKind == JsonValueKind.Object)
                _content = value.EnumerateObject().ToDictionary(p => p.Name,
                    p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText());
        }

        public string getProductId() { return _id; }
        public string getTitle() { return _title; }
        public string getDescription() { return _description; }
        public string getLocalPrice() { return "$" + _price.ToString("0.00", CultureInfo.InvariantCulture); }
        public string getCurrency() { return "USD"; }
        public bool isConsumable() { return _consumable; }
        public float getPrice() { return _price; }
        public JavaMap getContent() { return _content == null ? null : new JavaMap(_content); }
    }

    public sealed class Purchase
    {
        readonly Product _product;
        readonly string _orderId, _developerPayload;

        internal Purchase(Product product, string orderId, string developerPayload)
        {
            _product = product;
            _orderId = orderId;
            _developerPayload = developerPayload;
        }

        public Product getProduct() { return _product; }
        public string getOrderId() { return _orderId; }
        public string getDeveloperPayload() { return _developerPayload; }
    }
}
