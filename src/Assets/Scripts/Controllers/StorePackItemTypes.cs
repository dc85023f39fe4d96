namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// Banana packs of the store. The member name is the product id (SKU) of the billing store;
    /// the value is stored as one byte in clientconstants.
    /// </summary>
    public enum StorePackItemTypes
    {
        banana_pack_1 = 1,
        banana_pack_2 = 2,
        banana_pack_3 = 3,
        banana_pack_4 = 4
    }
}
