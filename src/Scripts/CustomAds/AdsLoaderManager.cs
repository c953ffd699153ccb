/*
 * Shows a per-level ad panel built from prefab fields that it looks up by name through reflection.
 * On Start it sets the singleton and loads AdsLoaderSetting from a user XML file, falling back to
 * the bundled copy and then to defaults, and resolves the default ad prefab. InitializeAds finds
 * the level's entry and instantiates its prefab as a child named "Ads" under the loader's
 * ContentGrp. It then fills the header, title and body from the AdsSetting for that loader and
 * page. InitNextPage uses the currentAdsSetting and currentPage left by InitializeAds, so it must
 * run after it, and returns null otherwise.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class AdsLoaderManager : MonoBehaviour {
	public static AdsLoaderManager inst;
	public AdsLoaderSetting setting;
	
	public Transform[] Tip;
	public Transform LostCubes;
	public Transform Offer;
	
	private Transform defaultAds;
	
	#region public function
	// Use this for initialization
	void Start () {

		inst = this;
		Load();

		try{
			// GetField returns null for an unknown name, so GetValue throws and the catch falls
			// back to LostCubes; a field that exists but is not a Transform yields null without
			// throwing.
			defaultAds=this.GetType().GetField(setting.defaultAdsName).GetValue(this) as Transform;
		}catch(Exception e){
			defaultAds=LostCubes;
		}
	}
	
	public bool IsAdsNeeded (int levelId) {
		// True unless the level is in skipAdsLoaderList; an empty list means every level gets ads.
		return !setting.skipAdsLoaderList.Exists(m => m == levelId);
	}

	public bool IsShowTipOfTheDay (int levelId) 
	{
		bool found=false;
		// True only when an adsLoaderList entry has this level; a null setting gives false.
		if (setting != null && setting.adsLoaderList.Find(m => m.level == levelId) != null) 
		{
			found = true;
		}
		return found;
	}
	
	private AdsLoader currentAdsSetting;
	private int currentPage;
	
	public void InitializeAds (int levelId, Transform adsLoader, Button nextButton) {
		Transform adsPrefab=null;
		Transform adsInstance=null;
		// Find returns the first match, so with duplicate level entries only the first is used.
		AdsLoader adsSetting=setting.adsLoaderList.Find(m => m.level == levelId);
		if(adsSetting!=null){
			this.currentAdsSetting=adsSetting;
			this.currentPage=adsSetting.pageNo;
			try{
				if(adsSetting.multiPage){
					// A multiPage entry must name a Transform[] field; a pageNo outside it (e.g. 3
					// in a three-element array) throws and the catch uses defaultAds.
					Transform[] adsArray= this.GetType().GetField(adsSetting.adsLoaderName).GetValue(this) as Transform[];
					this.currentPage=adsSetting.pageNo;
					adsPrefab=adsArray[this.currentPage];
				}else{
					adsPrefab=this.GetType().GetField(adsSetting.adsLoaderName).GetValue(this) as Transform;	
				}
				
			}catch(Exception e){
				adsPrefab=defaultAds;
			}
			adsInstance=Instantiate(adsPrefab,Vector3.zero,Quaternion.identity) as Transform;
		}else{
			// No entry for the level means no instance is created and adsInstance stays null, so
			// the placement and text blocks below are skipped.
			adsPrefab=adsLoader;
		}
		

		if (adsInstance!=null) {
			Transform btnDownload=adsInstance.FindChild("ButtonDownload");
			if(btnDownload!=null){
				Localization.setLocalizeText(btnDownload.FindChild("Anim").transform,"Text",Localization.res.Download.ToUpper());
			}
			adsInstance.parent=adsLoader.FindChild("ContentGrp").transform;
			adsInstance.transform.localPosition=Vector3.zero;
			adsInstance.transform.localScale=Vector3.one;
			// The fixed name "Ads" is how InitNextPage finds and destroys this instance.
			adsInstance.name="Ads";
		}
		
		if(adsSetting!=null){
			// This local shadows the currentAdsSetting field, which still holds the AdsLoader; the
			// match is on loader name and current page.
			AdsSetting currentAdsSetting=setting.adsSettings.Find(m => m.adsLoaderName==adsSetting.adsLoaderName && m.pageNo==this.currentPage);
			if(currentAdsSetting!=null){
				// An empty or missing text leaves the prefab's own text unchanged.
				string TopPlankText = XmlTaglocalization.GetLocalizationTextFromTag(currentAdsSetting.headerTag);
				if (!string.IsNullOrEmpty(TopPlankText))
				{
					Transform TopPlank = adsInstance.FindChild("TopPlank").transform;
					Localization.setLocalizeText(TopPlank,"Text",TopPlankText.ToUpper());
				}
				
				string TitleText=XmlTaglocalization.GetLocalizationTextFromTag(currentAdsSetting.titleTag);
				if(!string.IsNullOrEmpty(TitleText)){
					Localization.setLocalizeText(adsInstance,"Text",TitleText.ToUpper());
				}
				
				string BodyText=XmlTaglocalization.GetLocalizationTextFromTag(currentAdsSetting.bodyTag);
				if(!string.IsNullOrEmpty(BodyText)){
					Localization.setLocalizeText(adsInstance,"Text2",BodyText.ToUpper());
				}
			}
		}
	}


	public Button InitNextPage (Transform adsLoader) {
		if(adsLoader==null){
			return null;
		}
		Transform adsLoaderPrefab=null;
		try{
			if(currentAdsSetting!=null && currentAdsSetting.multiPage){
				Transform[] adsArray= this.GetType().GetField(currentAdsSetting.adsLoaderName).GetValue(this) as Transform[];
				// Wraps around the page array: with length 3, page 2 goes to 0 and page 0 goes to
				// 1.
				if(currentPage>=(adsArray.Length-1)){
					currentPage=0;
				}else{
					
					currentPage++;
				}
				adsLoaderPrefab=adsArray[this.currentPage];
			}else{
				// Single-page entries, and calls before any InitializeAds, have no next page.
				return null;
			}
			
		}catch(Exception e){
			// Covers a missing field or one that is not a Transform[], where the null array throws
			// on Length.
			return null;
		}
		
		Transform adsLoaderOld=adsLoader.FindChild("ContentGrp");
		if(adsLoaderOld!=null){
			Transform oldAds=adsLoaderOld.FindChild("Ads");
			if(oldAds!=null){
				// Unity's Destroy takes effect at the end of the frame, so the old and new "Ads"
				// children briefly coexist.
				Destroy(oldAds.gameObject);
			}
			Transform adsLoaderInstance=Instantiate(adsLoaderPrefab,Vector3.zero,Quaternion.identity) as Transform;
			adsLoaderInstance.parent=adsLoader.FindChild("ContentGrp").transform;
			adsLoaderInstance.transform.localPosition=Vector3.zero;
			adsLoaderInstance.transform.localScale=Vector3.one;
			adsLoaderInstance.name="Ads";
			
			AdsSetting currentAdsSetting=setting.adsSettings.Find(m => m.adsLoaderName==this.currentAdsSetting.adsLoaderName && m.pageNo==this.currentPage);
			if(currentAdsSetting!=null){
			string topText=XmlTaglocalization.GetLocalizationTextFromTag(currentAdsSetting.headerTag);
			if(!string.IsNullOrEmpty(topText)){
				tk2dTextMesh topTextMesh=adsLoaderInstance.FindChild("TopPlank").FindChild("Text").GetComponent<tk2dTextMesh>();
				topTextMesh.text=topText.ToUpper();
				// Commit applies the changed text to the tk2dTextMesh.
				topTextMesh.Commit();
			}
			
			string titleText=XmlTaglocalization.GetLocalizationTextFromTag(currentAdsSetting.titleTag);
			if(!string.IsNullOrEmpty(titleText)){
				tk2dTextMesh titleTextMesh=adsLoaderInstance.FindChild("Text").GetComponent<tk2dTextMesh>();
				titleTextMesh.text=titleText.ToUpper();
				titleTextMesh.Commit();
			}
			
			string bodyText=XmlTaglocalization.GetLocalizationTextFromTag(currentAdsSetting.bodyTag);
			if(!string.IsNullOrEmpty(bodyText)){
				tk2dTextMesh bodyTextMesh=adsLoaderInstance.FindChild("Text2").GetComponent<tk2dTextMesh>();
				bodyTextMesh.text=bodyText.ToUpper();
				bodyTextMesh.Commit();
			}
			}
			// the next page's own ButtonMore is the next button
			Transform nextButtonTrans=adsLoaderInstance.FindChild("ButtonMore");
			if(nextButtonTrans!=null){
				return nextButtonTrans.GetComponent<Button>();
			}
		}
		// Reached when ContentGrp is missing or the new page has no ButtonMore.
		return null;
	}
	
	public void Load () {
		// The user copy, written by Save, takes precedence over the app bundle copy; both empty
		// gives default settings.
		string xml = XML.LoadUserXML("AdsLoaderSetting.xml");
		if (xml == string.Empty) {
			xml = XML.LoadAppBundleXML("AdsLoaderSetting.xml");
			if (xml == string.Empty) {
				setting = new AdsLoaderSetting();
				return;
			}
		}
		setting = XML.DeserializeObject(xml, "AdsLoaderSetting") as AdsLoaderSetting;
	}
	
	public void Save() 
	{
		// A null setting is saved as a default AdsLoaderSetting, so the file always holds a valid
		// root.
		string xml = setting != null ? XML.SerializeObject(setting, "AdsLoaderSetting") : XML.SerializeObject(new AdsLoaderSetting(), "AdsLoaderSetting");
		XML.CreateUserXML("AdsLoaderSetting.xml", xml);
	}
	#endregion
}
