// Plain stand-in for Prime31's Android in-app billing plugin (IABAndroid): the calls into the store. There is no
// store: billing reports itself supported, nothing is restored, and every purchase is answered cancelled on a later
// frame (through IABAndroidManager's events). No key, date or setting lets a purchase pass.
public static class IABAndroid
{
	public static void init(string publicKey)
	{
		IABAndroidManager.AnswerBillingSupported();
	}

	public static void purchaseProduct(string productId)
	{
		IABAndroidManager.AnswerPurchaseCancelled(productId);
	}

	public static void restoreTransactions()
	{
		IABAndroidManager.AnswerNothingToRestore();
	}
}
