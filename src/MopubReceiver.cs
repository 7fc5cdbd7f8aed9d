using UnityEngine;
using System.Collections;
using System;

public class MopubReceiver : MonoBehaviour
{
    private const string PrefsKey = "_lastLoadedPrices32525756rdfb33b43b";

    private static MopubReceiver instance;
    [Serializable]
    public class PlacementPrice
    {
        public string Placement;
        public float Price;
    }


    public string InterstitialString { get; private set; }
    public string RewardedString { get; private set; }
    public float InterstitialPrice { get; private set; }
    public float RewardedPrice { get; private set; }

    public PlacementPrice[] Prices;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        if (instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        gameObject.name = "MopubReceiver";
        DontDestroyOnLoad(gameObject);

        InterstitialPrice = 0f;
        RewardedPrice = 0f;

        ParseServerPrices(PlayerPrefs.GetString(PrefsKey, ""), false);


        StartCoroutine(LoadPlacementPrices());
    }

    public void OnInterstitialLoaded(string data)
    {
        Debug.Log("OnInterstitialLoaded: " + data);
        InterstitialString = data;
        foreach (var item in Prices)
        {
            if (item.Placement != null && item.Placement.Equals(data))
            {
                InterstitialPrice = item.Price;
                return;
            }
        }
        InterstitialPrice = 0f;
    }

    public void OnRewardedLoaded(string data)
    {
        Debug.Log("OnRewardedLoaded: " + data);
        RewardedString = data;
        foreach (var item in Prices)
        {
            if (item.Placement != null && item.Placement.Equals(data))
            {
                RewardedPrice = item.Price;
                return;
            }
        }
        RewardedPrice = 0f;
    }

    IEnumerator LoadPlacementPrices()
    {
        #region URL
        var market = "google_play";
#if UNITY_IPHONE
        market = Application.platform == RuntimePlatform.OSXPlayer ? "_MacAppStore" : "itunes";
#elif UNITY_EDITOR
        market = "test_market";
#endif
        var url = string.Format("http://db.prices.example/api/getPlacementsPrice/{0}/{1}",
            Application.identifier,
            market
            );
        #endregion URL
        using var request = new WWW(url);
        yield return request;
        if (string.IsNullOrEmpty(request.error) && !string.IsNullOrEmpty(request.text))
        {
            ParseServerPrices(request.text, true);
        }
    }

    void ParseServerPrices(string text, bool loadedFromServer)
    {
        //Прайсы сохранены через ";"
        var spl1 = text.Trim().Split(';');
        //Подготовка нового массива прайсов
        var newArray = new System.Collections.Generic.List<PlacementPrice>();
        newArray.AddRange(Prices);
        for (var i = 0; i < spl1.Length; i++)
        {
            //Значения идентификатора, активности и цены разделены с помощью "|"
            var spl2 = spl1[i].Trim().Split('|');
            if (spl2.Length >= 3)
            {
                float newPrice = 0f;
                if (float.TryParse(spl2[2], out newPrice))
                {
                    string placement = spl2[0] + "|" + spl2[1];
                    bool wasFound = false;
                    //Перебор среди старого массива
                    foreach (var item in newArray)
                        if (item.Placement != null && item.Placement.Equals(placement))
                        {
                            item.Price = newPrice;
                            wasFound = true;
                            break;
                        }
                    if (!wasFound)
                    {
                        newArray.Add(new PlacementPrice() { Placement = placement, Price = newPrice });
                    }

                }
            }
        }
        Prices = newArray.ToArray();
        if (loadedFromServer)
            PlayerPrefs.SetString(PrefsKey, text);

    }

}
