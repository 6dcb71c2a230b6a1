/*
 * Fills one store button from the product data whose id ends in the same character as this
 * object's name, then shows the store price once it is known. Awake picks the product and
 * subscribes to the price event. OnEnable and that event both run AddPrices, so the price appears
 * whichever comes first.
 */
using UnityEngine;

public class IAPButtonScript : MonoBehaviour
{
	public TextMesh L_CoinAmt;
	public TextMesh L_Price;
    public GameObject GO_MostPopular;
	public GameObject GO_BestValue;
	public GameObject GO_Sale;
	public GameObject GO_YouNeed;
    public GameObject GO_CoinSpawnPoint;

    private ProductData data;
    public ProductData GetData
    {
        get
        {
            return data;
        }
    }

	void Awake()
	{
        foreach (ProductData pd in GameManifest.Instance.ListOfProductData)
        {
			if (pd == null)
			{
				Debug.Log("wut...WHY!?");
			}
			
            string pdID = pd.id;
            // Only the last character of each string is compared. When several products match, the
            // last one in the list wins.
            if (pdID.Substring(pdID.Length - 1) == name.Substring(name.Length - 1))
            {
                data = pd;
            }
        }
		
		// The placeholder stays until a Google SKU for this product is found.
		L_Price.text = "-------";
		
		IAPManager.productsRetrievedEvent += AddPrices;
	}

    void OnDestroy()
    {
        IAPManager.productsRetrievedEvent -= AddPrices;
    }

    void OnEnable()
    {
        PopulateDict();
    }

    void PopulateDict()
    {		
        // N0 adds group separators and no decimals, e.g. 12500 shows as "12,500" in an English
        // culture.
        L_CoinAmt.text = data.coins.ToString("N0");
        GO_YouNeed.SetActive(false);
		GO_BestValue.SetActive(data.bestValue);
		GO_MostPopular.SetActive(data.mostPopular);
		GO_Sale.SetActive(data.sale);
		
		AddPrices();
    }
	
	void AddPrices()
    {		
		GoogleSkuInfo gsi = IAPManager.Instance.GetGoogleProductFromID(data.id);
		
		if (gsi != null)
		{
			L_Price.text = gsi.price;
		}
    }
}
