/*
 * Root of the ad XML settings: default prefab field name, per-level entries, skipped levels and
 * per-page text tags.
 */
using System.Collections.Generic;

public class AdsLoaderSetting {
	public string defaultAdsName="LostCubes";
    public List<AdsLoader> adsLoaderList = new List<AdsLoader>();
    public List<int> skipAdsLoaderList = new List<int>();
	public List<AdsSetting> adsSettings=new List<AdsSetting>();
}
