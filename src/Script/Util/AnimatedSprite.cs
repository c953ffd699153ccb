/*
 * Fades the alpha of a tk2d sprite found at child path Anim/Sprite and plays button-state
 * animations on it. Init runs from Start and from OnSpawned, but does its lookup only once. Fade
 * stores the start, target and rate, and Update advances t to 1 each frame, optionally destroying
 * the object at the end.
 */
using UnityEngine;

public class AnimatedSprite : MonoBehaviour
{
	public tk2dBaseSprite sprite;
	
	protected bool initialized;
	float startAlpha, targetAlpha;
	/// <summary>
	/// Starting at 1 keeps Update idle until the first Fade.
	/// </summary>
	float t = 1.0f;
	float timeScale;
	bool destroyWhenReady;

	void Start()
	{
		Init();
	}
	
	void OnSpawned()
	{
		Init();
	}

	public virtual void Init()
	{
		if (!initialized)
		{

			// Tries a tk2dSprite, then a tk2dSlicedSprite; if neither is found, initialized stays
			// false so a later Init retries.
			sprite = this.gameObject.transform.FindChild("Anim").FindChild("Sprite").GetComponent<tk2dSprite>();
			if (sprite == null) {
				sprite = transform.FindChild("Anim").FindChild("Sprite").GetComponent<tk2dSlicedSprite>();
				if (sprite == null) {
					return;
				}
			}
			startAlpha = targetAlpha = sprite.color.a;
			initialized = true;
		}
	}

	public virtual void Play (string clipName)
	{
		if(sprite != null){
			
		// Exact type-name comparison, so subclasses of these sprite types skip the animations.
		if( sprite.GetType().ToString() == "tk2dSprite" || sprite.GetType().ToString() == "tk2dSlicedSprite")
		{
			if(sprite.animation != null)
			{
				// "up" and "down" play clips on both the sprite and the Anim child; "disable" only
				// recolours; other names do nothing.
				if(clipName == "up")
				{
					sprite.animation.Play("buttoncolor_up");
					this.gameObject.transform.FindChild("Anim").animation.Play("button_up");
				}
				else if(clipName == "down")
				{
					sprite.animation.Play("buttoncolor_down");
					this.gameObject.transform.FindChild("Anim").animation.Play("button_down");
				}
				else if(clipName == "disable")
				{
					sprite.animation.Play("buttoncolor_disable");
				}
			}
		}
		}
	}

	public virtual void Stop ()
	{
		if(sprite != null)
		{
			sprite.animation.Stop();
		}
	}
	
	public Color color
	{
		get
		{
			return sprite.color;
		}
		set
		{
			sprite.color = value;
		}
	}
	
	public Color colorRGB
	{
		set
		{
            // Keeps the current alpha so a running fade is not disturbed.
            sprite.color = new Color(value.r, value.g, value.b, sprite.color.a);
		}
	}
	
	public bool isVisible
	{
		get
		{
			// Reflects the fade target, so it turns false as soon as a fade-out starts.
			return targetAlpha > 0;
		}
	}
	
	public virtual void FadeIn(float duration = 1f)
	{
		Fade(1f, duration);
	}
	
	public virtual void FadeOut(float duration = 1f)
	{
		Fade(0f, duration);
	}
	
	public virtual void FadeOutAndDestroy(float duration = 1f)
	{
		Fade(0f, duration);
		// Never reset, so any later fade on this object also ends in Destroy.
		destroyWhenReady = true;
	}
	
	public virtual void Fade(float alpha, float duration = 1f)
	{
		t = 0f;
		// Starting from the current alpha lets a new fade take over mid-fade without a jump.
		startAlpha = sprite.color.a;
		targetAlpha = alpha;
		// Rate in t per second, e.g. duration 0.5 gives 2, so t reaches 1 after half a second.
		timeScale = 1 / duration;
	}
	
	public virtual void Update()
	{
		if (t < 1f)
		{
			t += Time.deltaTime * timeScale;
			
			Color newColor = sprite.color;
			
			if (t < 1f)
				newColor.a = Mathf.Lerp(startAlpha, targetAlpha, t);
			else
			{
				// Clamps so the last frame lands exactly on the target alpha.
				t = 1f;
				newColor.a = targetAlpha;
				if (destroyWhenReady)
				{
					Destroy(gameObject);
					// Returning skips the colour write on an object already marked for
					// destruction.
					return;
				}
			}
			
			sprite.color = newColor;
		}
	}
}
