/*
 * Keeps one persistent registry of open popups. It instantiates popup prefabs into the current
 * scene, places each new one at a lower z than earlier ones, routes input to the newest and
 * removes finished ones each frame. A per-prefab-name flag in _popupSpawnStatus refuses a second
 * copy of a type on the normal spawn paths until Update removes the first; the Force variants
 * ignore the flag. "Special" spawns also create a shadow object, tracked in shadowPopups so that
 * DespawnPopup can remove the matching shadow. When the last popup goes, all shadows are destroyed
 * and CLOSE_ALL_POPUP is sent to the main controller.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Random=UnityEngine.Random;
using Debug=UnityEngine.Debug;
using UnityEngine;

public class PopupManager : MessageHandler
{
    public static PopupManager inst;
    public Transform popupShadowPrefab;

	/// <summary>
	/// Indexed by the integer value of POPUP_TYPE, so the array order must follow that enum.
	/// </summary>
	public Transform[] popupPrefab;
	public static float delayShowingButton = 0.5f;
	
	private List<GameObject> shadows;
	private List<BasePopup> popups;
	private List<BasePopup> desPopups;
	/// <summary>
	/// Maps a popup to the shadow created for it by the special spawn methods. Popups without an
	/// entry have no shadow of their own.
	/// </summary>
	private Dictionary<BasePopup, GameObject> shadowPopups;

    /// <summary>
    /// This flag used when checking if should show a popup in the game or not.
    /// </summary>
    private Dictionary<string, bool> _popupSpawnStatus = null;
	
	private void Awake () 
    {
        inst = this;
        // The manager survives scene loads, so inst, the registered popups and the spawn flags
        // stay valid across scenes.
        DontDestroyOnLoad(this);
	}

	private void Start () 
    {

		// These collections exist only once Start has run, so every method that touches them needs
		// Start to have run first.
		shadows = new List<GameObject>();
		popups = new List<BasePopup>();
		desPopups = new List<BasePopup>();
		shadowPopups = new Dictionary<BasePopup, GameObject>();
        _popupSpawnStatus = new Dictionary<string, bool>();
	}

	private void Update () 
    {
		// Finished popups are collected first and removed in a second loop, because removing from
		// popups while enumerating it would throw.
		foreach(BasePopup popup in popups)
			if(popup.IsFinishedDestroy())
            {
				Destroy(popup.gameObject);
				desPopups.Add(popup);
			}
		
		foreach(BasePopup popup in desPopups) 
        {
            popups.Remove(popup);
            // Only the removal that empties the list clears the shadows and sends CLOSE_ALL_POPUP.
            if (popups.Count == 0)
            {
                if (shadows.Count > 0)
                {
                    for (int i = 0; i < shadows.Count; i++)
                        Destroy(shadows[i]);
                    shadows.Clear();
                }
                MessageData data = new MessageData();
                data.EventType =(int)PopupManagerEvent.CLOSE_ALL_POPUP;
                data.From = (int)ControllerName.POPUP;
                data.To = (int)ControllerName.MAIN;
                SceneManager.inst.PushMessageData(data);
            }

            // Unity names instances "<prefab>(Clone)", so "PausePopup(Clone)" yields "PausePopup",
            // the key used at spawn time. A name without "(Clone)" makes IndexOf return -1, and
            // Substring then throws.
            string popupName = popup.name.Substring(0, popup.name.IndexOf("(Clone)"));
            // Setting the flag back to true lets this popup type be spawned again.
            if (_popupSpawnStatus.ContainsKey(popupName) && !_popupSpawnStatus[popupName])
            {
                _popupSpawnStatus[popupName] = true;
            }
		}

        desPopups.Clear();
	}

    public bool IsClean()
    {
        return (popups.Count == 0);
    }

    /// <summary>
    /// A missing key means the type has never been spawned and counts as allowed. true means free;
    /// false means an instance is still registered.
    /// </summary>
    public bool CanSpawnPopup(POPUP_TYPE type)
    {
        string popupName = popupPrefab[(int)type].name;
        if (_popupSpawnStatus.ContainsKey(popupName))
        {
            return _popupSpawnStatus[popupName];
        }
        return true;
    }

    public BasePopup SpawnPopup(POPUP_TYPE type, string param = "", Action<string> callback = null)
    {
        string popupName = popupPrefab[(int)type].name;
        if (_popupSpawnStatus.ContainsKey(popupName))
        {
            if (_popupSpawnStatus[popupName])
            {
                _popupSpawnStatus[popupName] = false;
                // The flag is set to false before spawning, so a second request for the same type
                // returns null until Update resets the flag.
                return SpawnPopup(popupPrefab[(int)type], param, callback);
            }
            else return null;
        }
        else
        {
            _popupSpawnStatus.Add(popupName, false);
            return SpawnPopup(popupPrefab[(int)type], param, callback);
        }
        
    }

    /// <summary>
    /// Spawns whatever the flag holds and marks the type as open, so normal SpawnPopup calls for it
    /// are refused until this instance is removed.
    /// </summary>
    public BasePopup ForceSpawnPopup(POPUP_TYPE type, string param = "", Action<string> callback = null)
    {
        string popupName = popupPrefab[(int)type].name;
        if (_popupSpawnStatus.ContainsKey(popupName))
        {
            if (_popupSpawnStatus[popupName]) _popupSpawnStatus[popupName] = false;
        }
        else
        {
            _popupSpawnStatus.Add(popupName, false);
        }
        return SpawnPopup(popupPrefab[(int)type], param, callback);
    }

    public BasePopup SpawnPopup(Transform prefab, string param = "", Action<string> callback = null)
    {
        // x and y centre the screen in app units. z is -16 minus 6 for each popup not already
        // closing, so with two live popups the new one sits at -28.
        Vector3 pos = new Vector3(Screen.width / 2 / Main.APP_SCALE, Screen.height / 2 / Main.APP_SCALE, -16 - popups.FindAll(m => !m.toDestroy).Count * 6);
        Transform obj = Instantiate(prefab, pos, Quaternion.identity) as Transform;
        obj.parent = SceneManager.inst.currentScene.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = pos;

        // Screens wider than 2:3 scale by height. At 768 pixels high and APP_SCALE 1, the scale is
        // 768/960 = 0.8.
        if((float)Screen.width / (float)Screen.height > 0.667f) {
            float scale = Screen.height / (960.0f * Main.APP_SCALE);
            obj.transform.localScale = new Vector3(scale, scale, 1.0f);
        }
        
        BasePopup popup = obj.GetComponent<BasePopup>();
        // Init runs before the popup's own Start, so popups can read param in Start.
        popup.Init(param);
        popup.AddCallback(callback);

        // Newest first: index 0 is the popup that ProcessInput feeds.
        popups.Insert(0, obj.GetComponent<BasePopup>());
        return popup;
	}

	public void SpawnSpecialPopup(POPUP_TYPE type, string param = "", Action<string> callback = null, bool masking = false)
    {
        // The shadow's z starts from -12, four units above the popup that SpawnPopup will place at
        // -16 with the same count.
        Vector3 pos = new Vector3(Screen.width / 2 / Main.APP_SCALE, Screen.height / 2 / Main.APP_SCALE, -12 - popups.FindAll(m => !m.toDestroy).Count * 6);
        string popupName = popupPrefab[(int)type].name;
        if (_popupSpawnStatus.ContainsKey(popupName))
        {
            // If an instance of this type is still open, neither a shadow nor a popup is created.
            if (_popupSpawnStatus[popupName])
            {
                Transform shadow = Instantiate(popupShadowPrefab, pos, Quaternion.identity) as Transform;
                shadow.parent = SceneManager.inst.currentScene.transform;
                if (masking) shadow.gameObject.layer = 8;
                shadows.Add(shadow.gameObject);
                // The flag was just checked as true, so SpawnPopup returns a new popup here, and
                // that popup becomes the key to its shadow.
                shadowPopups.Add(SpawnPopup(type, param, callback), shadow.gameObject);
                shadow.localPosition = pos;
            }
        }
        else
        {
            Transform shadow = Instantiate(popupShadowPrefab, pos, Quaternion.identity) as Transform;
            shadow.parent = SceneManager.inst.currentScene.transform;
            if (masking) shadow.gameObject.layer = 8;
            shadows.Add(shadow.gameObject);
            shadowPopups.Add(SpawnPopup(type, param, callback), shadow.gameObject);
            shadow.localPosition = pos;
        }
	}

    /// <summary>
    /// Both branches do the same work, so a shadow and a popup are created whatever the flag holds.
    /// </summary>
    public void ForceSpawnSpecialPopup(POPUP_TYPE type, string param = "", Action<string> callback = null, bool masking=false)
    {
        Vector3 pos = new Vector3(Screen.width / 2 / Main.APP_SCALE, Screen.height / 2 / Main.APP_SCALE, -12 - popups.FindAll(m => !m.toDestroy).Count * 6);
        string popupName = popupPrefab[(int)type].name;
        if (_popupSpawnStatus.ContainsKey(popupName))
        {
            Transform shadow = Instantiate(popupShadowPrefab, pos, Quaternion.identity) as Transform;
            shadow.parent = SceneManager.inst.currentScene.transform; 
            if(masking) shadow.gameObject.layer = 8;
            shadows.Add(shadow.gameObject);
            shadowPopups.Add(ForceSpawnPopup(type, param, callback), shadow.gameObject);
        }
        else
        {
            Transform shadow = Instantiate(popupShadowPrefab, pos, Quaternion.identity) as Transform;
            shadow.parent = SceneManager.inst.currentScene.transform;
            if (masking) shadow.gameObject.layer = 8;
            shadows.Add(shadow.gameObject); 
            shadowPopups.Add(ForceSpawnPopup(type, param, callback), shadow.gameObject);
        }
    }
	
	public bool AreActivePopups()
    {
		return popups.Count != 0;
	}

    /// <summary>
    /// Same test as CanSpawnPopup: true unless an instance of this type is marked open.
    /// </summary>
    public bool CheckIsGameCanPause(POPUP_TYPE type)
    {
        bool result = false;
        string popupName = popupPrefab[(int)type].name;
        if (_popupSpawnStatus.ContainsKey(popupName))
        {
            if (_popupSpawnStatus[popupName]) result = true;
        }
        else result = true;
        return result;
    }

	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) 
    {
        // Only the top popup receives input. true is returned whenever any popup exists, whether
        // or not it used the input.
        if(popups.Count > 0)
        {
            popups[0].ProcessInput(pressed, hold, released, ray);
            return true;
        }
		return false;
	}

	public void DespawnPopup(BasePopup popup, bool forceClose=false, bool clearShadow=false) 
    {
        // Moves the closing popup 3 units up in z. It stays in popups until Update sees that it
        // has finished.
        popup.transform.Translate(0, 0, 3);
        if (forceClose) popup.ForceDespawnPopup();
        else popup.DespawnPopup();

        if (shadowPopups.ContainsKey(popup))
        {
            shadows.Remove(shadowPopups[popup]);
            Destroy(shadowPopups[popup]);
            shadowPopups.Remove(popup);
        }
        else
        {
            // A popup without its own shadow removes the most recent shadow only when clearShadow
            // is set or popups and shadows are equal in count.
            if (shadows.Count > 0)
            {
                if (clearShadow == true || popups.Count == shadows.Count)
                {
                    Destroy(shadows[shadows.Count - 1]);
                    shadows.RemoveAt(shadows.Count - 1);
                }
            }
        }
	}

    public void DespawnAllPopup()
    {
        // Each popup only starts closing here; removal from popups still waits for Update, while
        // the shadows are destroyed at once.
        foreach (BasePopup popup in popups) popup.DespawnPopup();
        if (shadows.Count > 0)
        {
            foreach (GameObject go in shadows)
                Destroy(go);
            shadows.Clear();
        }
    }

    public void ForceDespawnAllPopup()
    {
        foreach (BasePopup popup in popups) popup.ForceDespawnPopup();
        if (shadows.Count > 0)
        {
            foreach (GameObject go in shadows)
                Destroy(go);
            shadows.Clear();
        }
    }

    public void SetTextAllPopup()
    {
        foreach (BasePopup popup in popups) popup.SetAllText();
    }

    public override bool MessageReciever(MessageData data)
    {
        // Any message addressed to POPUP counts as handled, even one whose event type is not
        // listed.
        if (data.To == (int)ControllerName.POPUP)
        {
			switch(data.EventType) 
			{
				case (int)SceneEvent.TRANSITION:
				{
                    // data.Data[0] must hold an int POPUP_TYPE value. TRANSITION spawns without a
                    // shadow; READY spawns with one.
                    SpawnPopup((POPUP_TYPE)(int)data.Data[0], string.Empty);
					break;
				}
                case (int)SceneEvent.READY:
                    {
                        SpawnSpecialPopup((POPUP_TYPE)(int)data.Data[0], string.Empty);
                        break;
                    }
				case (int)SceneEvent.PLAY:
				{
					DespawnAllPopup();
					break;
				}
			}
			return true;
        }
		return false;
	}

    public void RefreshAllPopup()
    {
        foreach (BasePopup popup in popups) popup.ReStartPopup();
    }

    public bool DespawnCircleLoadingPopup()
    {
        // Only the first CircleLoaderPopup found is closed, and clearShadow makes it take a shadow
        // too.
        foreach (BasePopup popup in popups)
        {
            if (popup.GetComponent<CircleLoaderPopup>() != null)
            {
                DespawnPopup(popup, false, true);
                return true;
            }
        }
        return false;
    }
}
