// Stand-in for Unibill (the purchase library): PurchasableItem, one item of the store's inventory.
// Written from the callers in src/; see README.
public class PurchasableItem
{
	public string Id { get; private set; }
	public string localizedPriceString { get; private set; }

	public PurchasableItem(string id, string localizedPriceString)
	{
		Id = id;
		this.localizedPriceString = localizedPriceString;
	}
}
