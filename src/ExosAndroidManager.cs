/*
 * Gathers the Google store keys of all DataShop entries, sends them in semicolon-joined batches to
 * a Java helper object, and caches the id, name and price details that come back. Init must run
 * first to store the activity and create the shared plugin object. SetProducts then builds the
 * batches once and sends the first one through QueryInventoryDetailes. The Java side answers
 * through CallbackInventoryDetailes, which fills listSkuDetail and may send the next batch;
 * GetSkuDetail reads from that cache.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Holds one product as received from the plugin; the price is kept as text.
/// </summary>
public class SkuDetail
{
    public string id;
    public string name;
    public string price;

    public SkuDetail(string id, string name, string price)
    {
        this.id = id;
        this.name = name;
        this.price = price;
    }
}

public class ExosAndroidManager : MonoBehaviour
{
    public static ExosAndroidManager instance;
	
    /// <summary>
    /// Static, so the plugin object and activity are shared by every instance and the plugin object
    /// is created at most once by Init.
    /// </summary>
    private static AndroidJavaObject ExosUtilPlugin = null;
    private static AndroidJavaObject currentActivity;
    protected List<SkuDetail> listSkuDetail = new List<SkuDetail>();
    /// <summary>
    /// Upper bound for currentQueriedDetailesIndex: the callback sends another batch only while the
    /// index stays below this value.
    /// </summary>
    protected int sendQueriedDetailesCount = 1;
    protected int currentQueriedDetailesIndex = 0;
    protected List<string> listAndroidQueryItems = new List<string>();

    protected bool isInit = false;
	
	// Use this for initialization
	void Awake () {
	    instance = this;
	}
	
	public void AndroidLog(string log)
	{
		Debug.LogError(log);
	}

    void Start()
    {
        Debug.LogError("ExosAndroidManager Start");
        listSkuDetail.Clear();
    }
    
    public int GetSkuDetailCount()
    {
        return listSkuDetail.Count;
    }
    

    
    /// <summary>
    /// Linear search by exact id that returns null when no cached detail matches, logging either
    /// the match or the miss together with the cache size.
    /// </summary>
    public SkuDetail GetSkuDetail(string id)
    {
        SkuDetail skuDetail = listSkuDetail.Find(
            delegate(SkuDetail s)
            {
                return s.id.Equals(id);
            }
        );
        
        if (skuDetail != null)
        {
            Debug.LogError(skuDetail.id + ", " + skuDetail.name + ", " + skuDetail.price);
        }
        else
        {
            Debug.LogError("GetSkuDetail ERROR : " + id + ", count : " + listSkuDetail.Count.ToString());
        }
        
        return skuDetail;
    }

    /// <summary>
    /// Must run before QueryInventoryDetailes, which only calls into Java when ExosUtilPlugin is
    /// set; later calls replace the activity but reuse the plugin object.
    /// </summary>
    public void Init(AndroidJavaObject context)
    {
        currentActivity = context;
        if (ExosUtilPlugin == null)
        {
            ExosUtilPlugin = new AndroidJavaObject("com.fenvirio.exos.ExosAndroidUtil");
            if (ExosUtilPlugin == null)
            {
                Debug.LogError("AndroidJavaClass com.fenvirio.exos.ExosUtilPlugin Not Exist");
            }
        }
    }

    public void SetProducts()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        // Stops the batches from being built and sent twice; isInit is set even when no store keys
        // were found.
        if (isInit)
            return;

        Debug.LogError("SetProducts()");

        listAndroidQueryItems.Clear();

        int nCount = 0;

        Dictionary<uint, DataShop> allItems = DataShop.GetDicDataShop();

        string items = string.Empty;
        
        foreach (KeyValuePair<uint, DataShop> shopPair in allItems)
        {
            if (shopPair.Value.GetGOOGLE_STORE_KEY() != null)
            {
                items += shopPair.Value.GetGOOGLE_STORE_KEY();
                
                // Closes a batch when nCount reaches 19, 38, 57 and so on, so the first batch
                // holds 20 keys (counts 0 to 19) and later ones hold 19. Every other key gets a
                // trailing ';', so the last, partial batch ends with one.
                if (nCount != 0 && nCount % 19 == 0)
                {
                    listAndroidQueryItems.Add(items);
                    items = string.Empty;
                }
                else
                {
                    items += ";";
                }

                Debug.LogError("SetProducts : " + shopPair.Value.GetGOOGLE_STORE_KEY());
                nCount++;
            }
        }

        if (!string.IsNullOrEmpty(items))
        {
            listAndroidQueryItems.Add(items);
        }

        if (listAndroidQueryItems.Count > 0)
        {
            QueryInventoryDetailes(listAndroidQueryItems[currentQueriedDetailesIndex]);
        }

        isInit = true;
    }

    public void QueryInventoryDetailes(string items)
    {
        Debug.LogError("ExosAndroidManager : QueryInventoryDetailes()" + items);
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        if (ExosUtilPlugin != null)
        {
            Debug.LogError("ExosAndroidManager : ExosUtilPlugin : " + items);
            ExosUtilPlugin.Call("QueryInventoryDetailes", currentActivity, FenvirioSDKAndroidManager.instance.GooglePlayApiPublicKey, items);
        }
        else
        {
            Debug.LogError("ExosAndroidManager : ExosUtilClass == null ");
        }
    }

    public void CallbackInventoryDetailes(string result)
    {
        Debug.LogError("ExosAndroidManager : CallbackInventoryDetailes() " + result);

        // Expects entries shaped "id:name:price" separated by ';'; an entry with fewer than three
        // parts makes the index access below throw.
        string[] strInventorys = result.Split(';');

        foreach (string strInventory in strInventorys)
        {
            string[] items = strInventory.Split(':');

            // Only ids not already cached are added, so repeated callbacks do not duplicate a
            // product; the '₩' character in the price is replaced with a backslash before storing.
            if (GetSkuDetail(items[0]) == null)
            {
                items[2] = items[2].Replace('₩', '\\');
                SkuDetail skuDetail = new SkuDetail(items[0], items[1], items[2]);
                listSkuDetail.Add(skuDetail);
            }
        }

        currentQueriedDetailesIndex++;

        if (currentQueriedDetailesIndex < sendQueriedDetailesCount)
        {
            QueryInventoryDetailes(listAndroidQueryItems[currentQueriedDetailesIndex]);
        }
    }
}
