/*
 * Shares id, name and profile picture handling among Facebook user records. LoadPicture and
 * LoadPictureURL read the picture from the local ProfilePic cache, ask SocialHelper for a fresh
 * one when it is missing or stale, and attach whatever is available at once. LoadPictureSuccess
 * later swaps in the downloaded texture, reattaches it and saves it to the cache. The picture and
 * its tk2d sprite collection stay on the object and are excluded from XML, so repeated attaches
 * reuse them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using JsonFx.Json;
using Pathfinding.Serialization.JsonFx;

public class FacebookBaseUser
{
	
    public String Id { get; set; }
    public String Name { get; set; }
    [XmlIgnore]
    public Texture Pic { get; set; }
    [XmlIgnore]
    public tk2dSpriteCollectionData CollectionData { get; set; }


	#region if userInfo has no FBPicUrl
	[XmlIgnore]
	int retryCount = 0;

	/// <summary>
	/// Blocks new requests while LoadImageUrl runs.
	/// </summary>
	bool loading = false;

	/// <summary>
	/// The holder the next AttachPicture draws into; each Load call replaces it, so a late download
	/// lands under the most recent holder.
	/// </summary>
	Transform targetHolder = null;
	public void LoadPicture(Transform holder)
	{
		targetHolder = holder;
		  // An already loaded Pic is reused without checking the cache or network.
		  if(Pic == null)
		  {
			  Pic = UserProfilePicManager.LoadPicture("ProfilePic/" + Id + ".jpg");
			
			  if(Pic == null || UserProfilePicManager.IsFBImageNeededUpdate("ProfilePic/" + Id + ".jpg"))
			  {
				// No request is sent while offline or already loading; a cached picture, even a
				// stale one, is still shown.
				if (!loading && NetworkChecker.inst.IsInternetReachable()) 
				  {
					  retryCount = 0;
					  ServerUserManager.inst.SocialHelper.GetProfilePictureBySocialId(Id, LoadPictureSuccess);
				  }
			  }
			  else
			  {
				  Pic.anisoLevel = 0;
			  }
		  }
		
		// Runs even with no picture yet; with neither picture nor collection nothing is attached
		// until LoadPictureSuccess.
		AttachPicture();
	}


	/// <summary>
	/// Same flow as LoadPicture, but the fresh picture is fetched from the given URL instead of by
	/// Id.
	/// </summary>
	public void LoadPictureURL(String url, Transform holder)
	{
		targetHolder = holder;

		if(Pic == null)
		{
			Pic = UserProfilePicManager.LoadPicture("ProfilePic/" + Id + ".jpg");
			
			if(Pic == null || UserProfilePicManager.IsFBImageNeededUpdate("ProfilePic/" + Id + ".jpg"))
			{
				if (!loading && NetworkChecker.inst.IsInternetReachable()) 
				{
				  	retryCount = 0;
				  	ServerUserManager.inst.SocialHelper.GetProfilePictureByUrl(url, LoadPictureSuccess);
				}
			}
			else
			{
				Pic.anisoLevel = 0;
			}
		}
		
		AttachPicture();
	}

    void AttachPicture()
    {
		int size = GameConfig.inst.FacebookProfileSize;
        if (targetHolder != null)
        {
            // Removing the previous child named image first keeps one picture per holder.
            Transform old = targetHolder.FindChild("image");
			if(old != null)
			{
				GameObject.Destroy(old.gameObject);
				old = null;
			}
			
            // Reuses the collection built earlier from Pic. The scale 100 / Pic.height, e.g. 0.5
            // for a 200-pixel-high picture, gives every picture the same height.
            if (CollectionData != null)
            {
                GameObject go = new GameObject("image");
                tk2dSprite.AddComponent<tk2dSprite>(go, CollectionData, 0);
                go.transform.parent = targetHolder;
                go.transform.localScale = Vector3.one * 100f / Pic.height; 
                go.transform.localPosition = new Vector3(-50, 50, 0.1f); 
                go.layer = targetHolder.gameObject.layer;
            }
			else if(Pic != null)
			{
				// First attach builds a sprite and collection from the texture and parents the
				// collection under ServerUserManager, so it outlives the holder and later attaches
				// can reuse it.
				GameObject go = tk2dSprite.CreateFromTexture(Pic, tk2dSpriteCollectionSize.ForTk2dCamera(), new Rect(0.0f, 0.0f, Pic.width, Pic.height), new Vector2(0.0f, 0.0f));
				CollectionData = go.GetComponent<tk2dSprite>().Collection;
				CollectionData.transform.parent = ServerUserManager.inst.transform;
				CollectionData.name = "fb" + Id;
				go.name = "image";
				go.transform.parent = targetHolder;
				go.transform.localScale = Vector3.one * 100f / Pic.height; 
				go.transform.localPosition = new Vector3(-50, 50, 0.1f);
				go.layer = targetHolder.gameObject.layer;
			}
        }
    }

	void LoadPictureSuccess(Texture texture)
	{
		// The old collection was built from the previous texture, so it is destroyed and
		// AttachPicture rebuilds one from the new picture.
		if (this.CollectionData != null)
		{
			GameObject.Destroy(this.CollectionData.gameObject);
		}
		CollectionData = null;
		Pic = texture;
		Pic.anisoLevel = 0;
		AttachPicture();
		// The coroutine runs on Main because this class is not a MonoBehaviour.
		Main.inst.StartCoroutine(UserProfilePicManager.SavePicture("ProfilePic/" + Id + ".jpg", Pic));
	}

    private IEnumerator LoadImageUrl()
    {
		loading = true;
		int size = GameConfig.inst.FacebookProfileSize;
        String url = "https://graph.facebook.com/" + Id + "/picture?width=" + size  + "&height=" + size;
        bool isDone = false;
        
		// Tries at most three downloads, counted by retryCount, which the Load methods reset
		// before a request; a success stops the loop, and loading is cleared however it ends.
		while(!isDone && retryCount < 3)
		{
			retryCount++;
			
			WWW www = new WWW(url);
		    yield return www;
		        
		    if (String.IsNullOrEmpty(www.error) && www.texture != null)
		    {
        		if (this.CollectionData != null)
        		{
            		GameObject.Destroy(this.CollectionData.gameObject);
        		}
				CollectionData = null;
				Pic = www.texture;
				Pic.anisoLevel = 0;
				AttachPicture();
				isDone = true;
				Main.inst.StartCoroutine(UserProfilePicManager.SavePicture("ProfilePic/" + Id + ".jpg", Pic));
       		}
        	else
        	{
           		UnityEngine.Debug.Log(www.error + " : " + url);
        	}
		}

		loading = false;
    }


	private IEnumerator LoadPictureEnumerator(String url)
	{
        
		bool isDone = false;
        
		// Same retry loop as LoadImageUrl for a given URL; it clears loading when done but does
		// not set it.
		while(!isDone && retryCount < 3)
		{
			retryCount++;
			
			WWW www = new WWW(url);
		    yield return www;
		        
		    if (String.IsNullOrEmpty(www.error) && www.texture != null)
		    {

        		if (this.CollectionData != null)
        		{
            		GameObject.Destroy(this.CollectionData.gameObject);
        		}
				CollectionData = null;
				Pic = www.texture;
				Pic.anisoLevel = 0;
				AttachPicture();
				isDone = true;
				Main.inst.StartCoroutine(UserProfilePicManager.SavePicture("ProfilePic/" + Id + ".jpg", Pic));
       		}
        	else
        	{
           		UnityEngine.Debug.Log(www.error + " : " + url);
        	}
		}
		
		loading = false;
	}

    #endregion
}
