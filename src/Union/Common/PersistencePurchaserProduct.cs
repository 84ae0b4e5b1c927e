using System;
using UnityEngine;

namespace Union.Common
{
/// <summary>
/// A product that can be bought; the store's purchase of its ID is handed to
/// PersistenceGlobals.OnPurchaserProductIsPurchased.
/// </summary>
[Serializable]
public class PersistencePurchaserProduct
{
   /// <summary>
   /// The store's product ID.
   /// </summary>
   public string ID;
}

} // Union.Common
