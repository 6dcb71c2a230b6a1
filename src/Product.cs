/// <summary>
/// Plain data holder for a product; the constructor arguments map in order to name, id, price,
/// amount, currency, text and flag.
/// </summary>
public class Product
{
	public string name;
	public string id;
	public string price;
	public string amount;
	public string currency;
	public string text;
	public bool val;

	public Product(string n, string i, string p, string a, string c, string t, bool v)
	{
		name = n;
		id = i;
		price = p;
		amount = a;
		currency = c;
		text = t;
		val = v;
	}
}
