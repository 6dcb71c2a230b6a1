/// <summary>
/// Plain data holder for a store entry; the constructor takes id, currency amount, text, price and
/// flag, in that order.
/// </summary>
public class FenreviaProduct
{
	public string id;
	public string amountOfCurrency;
	public string text;
	public string price;
	public bool val;

	public FenreviaProduct(string i, string c, string t, string p, bool v)
	{
		id = i;
		amountOfCurrency = c;
		text = t;
		val = v;
		price = p;
	}
}
