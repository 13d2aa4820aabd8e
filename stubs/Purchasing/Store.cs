// Stand-in for Unity IAP's Product and the platform app store behind it. The store's products and
// prices come from backend/store.json ({"product id": price}). It answers every purchase unpaid;
// only a test's own call (Stores.AppStore.PayForTest) makes it pay.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
    }
}

namespace Stores
{
    using UnityEngine.Purchasing;

    public static class AppStore
    {
        static bool pays;

        /// <summary>For tests only: whether the next purchases are paid.</summary>
        public static void PayForTest(bool paid) => pays = paid;

        /// <summary>Answers with the products the store sells among the ids asked for.</summary>
        public static void Initialize(IEnumerable<string> ids, Action<List<Product>> ready)
        {
            var json = StandIn.Backend.Read("store.json");
            var prices = json == null ? new Dictionary<string, decimal>() : JsonSerializer.Deserialize<Dictionary<string, decimal>>(json);
            ready(ids.Where(id => id != null && prices.ContainsKey(id))
                .Select(id => new Product { definition = new ProductDefinition { id = id }, metadata = new ProductMetadata { localizedPrice = prices[id] } })
                .ToList());
        }

        public static void Purchase(string productId, Action<bool> done)
        {
            UnityEngine.Debug.Log("store: purchase " + productId + (pays ? " paid" : " not paid"));
            done(pays);
        }
    }
}
