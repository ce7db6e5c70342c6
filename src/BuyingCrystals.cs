/*
 * Sells crystal packs as consumable in-app products through Unity IAP. Start maps each crystal
 * count to a store product id, registers every id and begins initialization. The store's callback
 * then supplies the controller that Buy needs, and each completed purchase is traced back from its
 * id to a crystal count for the player.
 */
using UnityEngine;using UnityEngine.Purchasing;using UnityEngine.Purchasing.Extension;using System.Collections.Generic;using System.Linq;
public class BuyingCrystals : Singleton<BuyingCrystals>,IStoreListener{
[HideInInspector]public Dictionary<int, string> products=new Dictionary<int, string>();
[HideInInspector]public IStoreController storeController;
/// <summary>
/// Set only by OnInitializeFailed; nothing here clears it.
/// </summary>
[HideInInspector]public bool initializingOfIAPFailed;
IExtensionProvider extensionProvider;
public BuyingCrystals(){}
/// <summary>
/// Does nothing until initialization succeeds; an amount outside the six pack sizes throws
/// KeyNotFoundException.
/// </summary>
public void Buy(int amount){if(IsInitialized()){Product product=storeController.products.WithID(products[amount]);if(product!=null && product.availableToPurchase){storeController.InitiatePurchase(product);}}}
/// <summary>
/// Only the first pack puts the number after the prefix ("krysztal125"); the others put it before
/// ("425krysztal").
/// </summary>
private void Start(){List<int> ints=new List<int>(){125,425,1000,2500,6000,17500};foreach(int i in ints){products.Add(i,i==ints.First()?"krysztal"+i:i+"krysztal");}if(IsInitialized()){return;}ConfigurationBuilder builder=ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());foreach(KeyValuePair<int, string> product in products){builder.AddProduct(product.Value,ProductType.Consumable);}UnityPurchasing.Initialize(this,builder);}
private bool IsInitialized(){return storeController!=null && extensionProvider!=null;}
void IStoreListener.OnInitialized(IStoreController controller,IExtensionProvider extensions){storeController=controller;this.extensionProvider=extensions;}
void IStoreListener.OnInitializeFailed(InitializationFailureReason reason){initializingOfIAPFailed=true;}
/// <summary>
/// An unmatched id yields the default pair, so zero crystals are added and the purchase still
/// completes.
/// </summary>
PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs e){string productId=e.purchasedProduct.definition.id;int crystals=products.FirstOrDefault(b=>b.Value==productId).Key;Player.AddCrystals(crystals);return PurchaseProcessingResult.Complete;}
/// <summary>
/// The failure reason is not passed to the panel.
/// </summary>
void IStoreListener.OnPurchaseFailed(Product product,PurchaseFailureReason reason){Singleton<BuyingCrystalsPanel>.Instance.OnPurchaseFailed();}
}
