using System.Collections.Generic;
using System.Linq;
using Stores;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Persistent: the store's products by package id (productIDs, set in the scene). A paid purchase
/// completes its package: 1 to 5 in the shop, 6 the album, 7 a single song.
/// </summary>
public class InAppPurchaser : MonoBehaviour {
    public static InAppPurchaser instance;

    public string[] productIDs;

    private List<Product> products;

    private void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
    }

    private void Start() {
        AppStore.Initialize(productIDs, list => products = list);
    }

    public string GetProductID(int id) {
        return productIDs[id];
    }

    public Product GetProduct(int id) {
        return products == null ? null : products.FirstOrDefault(p => p.definition.id == productIDs[id]);
    }

    public void BuyProduct(int id) {
        AppStore.Purchase(productIDs[id], paid => {
            if (!paid) {
                Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("PURCHASE_FAILED"));
            } else if (id <= 5) {
                Shop.CompletedPurchase(id);
            } else if (id == 6) {
                SongList.ShopPayPackageCompleted();
            } else {
                SongList.ShopPaySingleCompleted();
            }
        });
    }
}
