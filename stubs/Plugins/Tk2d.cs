// Stand-in of 2D Toolkit (tk2d), the outside Unity asset that draws the game's sprites and texts. Its components
// keep their state (text, color, sprite, scale, the clip playing) and draw nothing.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
}

public class tk2dSpriteCollectionSize
{
	public static tk2dSpriteCollectionSize ForTk2dCamera() { return new tk2dSpriteCollectionSize(); }
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] tk2dSpriteCollectionData collection;
	[SerializeField] int _spriteId;
	[SerializeField] string _spriteName;
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;

	public tk2dSpriteCollectionData Collection { get { return collection; } set { collection = value; } }
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }

	public void SetSprite(int newSpriteId) { _spriteId = newSpriteId; _spriteName = null; }
	public void SetSprite(string spriteName) { _spriteName = spriteName; }

	protected virtual void Awake()
	{
		if (GetComponent<Renderer>() == null) gameObject.AddComponent<MeshRenderer>();
	}

	public static T AddComponent<T>(GameObject go, tk2dSpriteCollectionData spriteCollection, int spriteId) where T : tk2dBaseSprite
	{
		T sprite = go.AddComponent<T>();
		sprite.collection = spriteCollection;
		sprite._spriteId = spriteId;
		return sprite;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
	// a sprite of its own collection made from a texture
	public static GameObject CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, Rect rect, Vector2 anchor)
	{
		if (texture == null) return null;
		tk2dSpriteCollectionData data = new GameObject("SpriteCollection").AddComponent<tk2dSpriteCollectionData>();
		GameObject go = new GameObject();
		AddComponent<tk2dSprite>(go, data, 0);
		return go;
	}
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _dimensions = new Vector2(50, 50);

	public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; } }
}

public class tk2dSpriteAnimationClip
{
	public string name;
}

// plays a clip by name: IsPlaying is true for the clip's length of the virtual clock, then false
public class tk2dAnimatedSprite : tk2dSprite
{
	public float clipLength = 0.5f;
	[SerializeField] string clipName;
	bool playing;
	float started;

	public tk2dSpriteAnimationClip CurrentClip { get { return clipName == null ? null : new tk2dSpriteAnimationClip { name = clipName }; } }

	public void Play() { playing = true; started = Time.time; }
	public void Play(string name) { clipName = name; Play(); }
	public void Stop() { playing = false; }
	public bool IsPlaying(string name)
	{
		return playing && clipName == name && Time.time - started < clipLength;
	}
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string _text = string.Empty;
	[SerializeField] Color _color = Color.white;

	public string text { get { return _text; } set { _text = value ?? string.Empty; } }
	public Color color { get { return _color; } set { _color = value; } }

	// tk2d builds the mesh here; nothing is drawn
	public void Commit() { }

	void Awake()
	{
		if (GetComponent<Renderer>() == null) gameObject.AddComponent<MeshRenderer>();
	}
}
