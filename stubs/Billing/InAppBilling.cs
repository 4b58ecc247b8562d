// Stand-in for the Android store plug-in's in-app billing (InAppBilling, ClassProductInfo).
// There is no store here: nothing is ever bought or restored, so every answer is "unpaid".
// Only a test's own code may fill InAppBilling.products.

/// <summary>
/// A purchasable upgrade: the classes it unlocks (by MonsterType.Label1) and its store label.
/// </summary>
public class ClassProductInfo
{
	public string[] classes;
	public string label;
}

public static class InAppBilling
{
	/// <summary>
	/// The products the store offers; empty, so the store menu reports the store as busy.
	/// </summary>
	public static ClassProductInfo[] products = new ClassProductInfo[0];

	/// <summary>
	/// Text of the last store failure; empty when the last request succeeded.
	/// </summary>
	public static string lastError = string.Empty;

	/// <summary>
	/// No store request is ever left pending here.
	/// </summary>
	public static bool Waiting()
	{
		return false;
	}

	/// <summary>
	/// The i-th product, or null past the end.
	/// </summary>
	public static ClassProductInfo GetClassProductInfo(int i)
	{
		return i >= 0 && i < products.Length ? products[i] : null;
	}

	/// <summary>
	/// No purchase goes through.
	/// </summary>
	public static void Purchase(ClassProductInfo info)
	{
		lastError = "'" + info.label + "' was not bought: there is no store here.";
	}

	/// <summary>
	/// There are no past purchases to restore.
	/// </summary>
	public static void RestoreTransactions()
	{
		lastError = "No purchases to restore.";
	}
}
