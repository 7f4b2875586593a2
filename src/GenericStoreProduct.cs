/// <summary>
/// A product as any store reports it.
/// </summary>
public class GenericStoreProduct
{
	public string productIdentifier;
	public string title;
	public string description;
	public string price;
	public string formattedPrice;
	public Store.PRODUCT_ID productEnum;

	/// <summary>
	/// Leaves every field null or zero, so callers set each field themselves.
	/// </summary>
	public GenericStoreProduct()
	{
	}

	/// <summary>
	/// Leaves price and formattedPrice null and productEnum at its default zero value; only the
	/// identifier, title and description are filled.
	/// </summary>
	public GenericStoreProduct(string productIdentifier, string title, string description)
	{
		this.productIdentifier = productIdentifier;
		this.title = title;
		this.description = description;
	}
}
