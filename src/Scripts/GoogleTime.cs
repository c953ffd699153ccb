/*
 * Fetches the current time from the DATE response header of TimeUrl and a country code from
 * CountryUrl, as a MonoBehaviour reached through the static inst. Update starts a country lookup
 * while CountryCode is null and none is running. It starts a time check when none is running, the
 * last one is over 1800 seconds old or the clock went back, and a promotion matches local UTC. A
 * time check stores LocalGoogleTime and tells a one-shot callback whether a promotion covers that
 * time. A country lookup stores CountryCode and reports through a callback that stays set.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;
using System;

public class GoogleTime : MonoBehaviour {
	
	public static GoogleTime inst = null;
	
    private const int TIME_EXPIRE_SECONDS = 1800;
    public static DateTime LocalGoogleTime;
    private DateTime lastCheckTime;

	// the addresses asked for the time (its DATE header) and the country: settings the host may point elsewhere
	public static string TimeUrl = "http://www.google.com";
	public static string CountryUrl = "http://api.wipmania.com/json";

	public static string CountryCode;
	private bool isCountryChecking = false;
	public static bool IsCountryPass = false;

    private bool isChecking;
    public System.Action<bool> successEventCallBack;
    public System.Action<bool> successEventLocationCallBack;
  

	
	// Use this for initialization
	void Start ()
	{
		if(inst == null)
		{
			// Only the first instance becomes inst; later ones leave it unchanged.
			inst = this;
		}
	}

	/// <summary>
	/// Each lookup that ends with an error uses one of these; at zero, CheckingLocation makes no
	/// more requests.
	/// </summary>
	int numOfFailConnect = 10;
	// Update is called once per frame
	void Update ()
	{

		if(CountryCode == null && isCountryChecking == false)
		{
			StartCoroutine(CheckingLocation());
		}
		
        // lastCheckTime starts at DateTime.MinValue, so the first frame passes this test; the
        // second test catches a clock set back.
        if (DateTime.UtcNow >= lastCheckTime.AddSeconds(TIME_EXPIRE_SECONDS) || DateTime.UtcNow < lastCheckTime)
        {
            if (IsLocalTimeMeetPromotion() && !isChecking)
            {
                StartCoroutine(CheckingPormotionByGoogleTime());                
                // isChecking keeps Update from starting overlapping checks.
                isChecking = true;
            }
        }
	}

	public bool IsLocalTimeMeetPromotion()
	{
		if (PromotionData.inst != null)
		{
			PromotionEvent  promo = PromotionData.inst.GetPromotionEventByTime(DateTime.UtcNow);
            return promo != null ? true : false;
		} 

        return false;
	}

    public void CheckGoogleTime(Action<bool> callback)
    {
        StartCoroutine(CheckingPormotionByGoogleTime());
        isChecking = true;
        this.successEventCallBack = callback;
    }
	
	IEnumerator  CheckingPormotionByGoogleTime()
	{
		// Also starts a country lookup on every time check, whether or not one is already running.
		StartCoroutine(CheckingLocation());
		Debug.Log("Checking Google Time");
        var www = new WWW(TimeUrl);
        // The timeout counts down by frame time; on expiry the loop exits with the request
        // unfinished and the success test fails.
        float timeout = GameConfig.inst.Timeout;
        while (!www.isDone)
        {
            timeout -= Time.deltaTime;

            if (timeout < 0f)
            {
                break;
            }
            yield return null;
        }

        if ((timeout >=0)&& www != null && www.isDone && string.IsNullOrEmpty(www.error) && www.text != string.Empty)
        {
            // DateTime.Parse turns the GMT header into local time and ToUniversalTime brings it
            // back to UTC.
            DateTime googleTime =DateTime.Parse(www.responseHeaders["DATE"]).ToUniversalTime();
            Debug.Log("Check Google Time Done : " + googleTime.ToString());
            LocalGoogleTime = googleTime;
            lastCheckTime = DateTime.UtcNow;
            // Reset Flag
            isChecking = false;
            // Invoke Callback
            if (successEventCallBack != null)
            {
                if (PromotionData.inst.GetPromotionEventByTime(googleTime) != null)
                {
                    successEventCallBack(true);
                } else
                {
                    successEventCallBack(false);
                }
                // Cleared so each CheckGoogleTime callback fires at most once.
                successEventCallBack = null;
            }
        }
        else if (www.error != null)
        {
            Debug.LogError(www.error);
            // lastCheckTime is not advanced here, so Update may start another check on the next
            // frame.
            isChecking = false;
        }      
	}

    IEnumerator CheckingLocation()
    {

    	isCountryChecking = true;
    	if(NetworkChecker.inst.IsInternetReachable() && numOfFailConnect > 0)
    	{
	        var www = new WWW(CountryUrl);
	        // Ten seconds is used when there is no GameConfig.
	        float timeout = 10;
	        if (GameConfig.inst != null)
	        {
	            timeout = GameConfig.inst.Timeout;
	        }

	        while (!www.isDone)
	        {
	            timeout -= Time.deltaTime;
	            if (timeout < 0f)
	            {
	                break;
	            }
	            yield return null;
	        }
	       
	        if(www.error != null)
	        {
	        	numOfFailConnect--;
	        }
	        Debug.Log(www.text);

	        if (www != null && www.isDone && string.IsNullOrEmpty(www.error) && www.text != string.Empty)
            {
                GetCountryJson jsonText = JsonReader.Deserialize<GetCountryJson>(www.text);
                Debug.Log(jsonText.address.country_code);
                // Contains is a substring test on this string, so "PL" matches inside the
                // bracketed group and "TA" matches within "LATAM".
                string countryList = "US,CA,LATAM,HK,TW,GB,GR,DE,ES,IT,RU,FR,LU,AU,NZ,IE,AT,CH,BE,ZA,NL,PT,NO,FI,DK,IL,EE(CZ/PL/HU/SK/RO),";
                CountryCode = jsonText.address.country_code;
                
                // IsCountryPass is only changed in this branch, so without a callback a passing
                // country leaves it at its prior value.
                if (successEventLocationCallBack != null)
                {
                	if(countryList.Contains(CountryCode))
                	{
                		IsCountryPass = true;
                		successEventLocationCallBack(true);
                	}else{
						successEventLocationCallBack(false);
                	}
                }

            }else{
            	IsCountryPass = false;
            	if (successEventLocationCallBack != null)
                {
					successEventLocationCallBack(false);
                }
            }

            isCountryChecking = false;

		}
    }

    public void CheckGoogleLocation(Action<bool> callback)
    {
       StartCoroutine(CheckingLocation());
       isCountryChecking = true;
       // Unlike the time callback this is never cleared, so later lookups, including those Update
       // starts, also report through it.
       this.successEventLocationCallBack  = callback;
    }

	/// <summary>
	/// Only address.country_code is read from the response.
	/// </summary>
	public class GetCountryJson
	{
		public string latitude;
		public string country_code;
		public string city;
		public string ip;
		public Address address;
	}

	public class Address
	{
		public string country_code;
	}
}
