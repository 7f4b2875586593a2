/// <summary>
/// A purchase as any store reports it.
/// </summary>
public class GenericStoreTransaction
{
	public string productIdentifier;
	public string transactionIdentifier;
	public string base64EncodedTransactionReceipt;
	public int quantity;

	public GenericStoreTransaction()
	{
	}

	public GenericStoreTransaction(string productIdentifier)
	{
		this.productIdentifier = productIdentifier;
	}
}
