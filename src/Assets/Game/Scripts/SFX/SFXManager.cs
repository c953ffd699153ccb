/*
 * Spawns short-lived visual effects from object pools and returns each one to its pool once its
 * animation, particle system or falling pieces show it has finished. Each effect kind has its own
 * set of fields: a prefab array indexed by the effect's type, a pool created on first use, a list
 * of registered prefab indices, a list of live instances and a removal buffer. The Play methods
 * register the prefab if needed, spawn an instance at a fixed depth, start its animation and add
 * it to the live list. Update then polls every live list each frame and despawns finished
 * instances. The switch-portal and aiming effects stay spawned until ClearSwitchCubeFx or
 * RemoveAimingFx plays their closing animation and queues them for polling.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SFXManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake so other code can reach the single manager; a later instance's Awake overwrites
	/// it.
	/// </summary>
	public static SFXManager inst;
	
	/// <summary>
	/// Indexed by the integer value of the matching enum or int type parameter, so element order
	/// must follow those values; kinds with one variant use element 0.
	/// </summary>
	public Transform[] particleFxPrefabs;
	public Transform[] spriteFxPrefabs;
	public Transform[] textFxPrefabs;
	public Transform[] fruitFxPrefabs;
	public Transform[] streakFxPrefabs;
	public Transform[] iceFxPrefabs;
	public Transform[] sparkFxPrefabs;
	public Transform[] switchCubeFxPrefabs;
	public Transform[] aimingFxPrefabs;
	public Transform[] sliceFxPrefabs;
	public Transform[] sparkleFxPrefabs;
	public Transform[] sandFxPrefabs;

	/// <summary>
	/// Each pair is a live list that Update polls, plus a buffer of finished instances that Update
	/// removes after the loop, because removing from a List inside its own foreach throws.
	/// </summary>
	private List<Transform>	particles;
	private List<Transform>	desParticles;
	private List<Transform>	sprites;
	private List<Transform>	desSprites;
	private List<Transform>	texts;
	private List<Transform>	desTexts;
	private List<Transform>	fruits;
	private List<Transform>	desFruits;
	private List<Transform>	streaks;
	private List<Transform>	desStreaks;
	private List<Transform>	ices;
	private List<Transform>	desIces;
	private List<Transform>	sparks;
	private List<Transform>	desSparks;
	private List<Transform>	switchs;
	private List<Transform>	desSwitchs;
	private List<Transform>	aimings;
	private List<Transform>	desAimings;
	private List<Transform>	slices;
	private List<Transform>	desSlices;
	private List<Transform>	sparkles;
	private List<Transform>	desSparkle;
	private List<Transform>	sands;
	private List<Transform>	desSand;
	
	/// <summary>
	/// Each pool is created on the first call of its Play method, so a pool stays null until its
	/// effect has been played once.
	/// </summary>
	private SpawnPool particleFxPool;
	private SpawnPool spriteFxPool;
	private SpawnPool textFxPool;
	private SpawnPool fruitFxPool;
	private SpawnPool streakFxPool;
	private SpawnPool iceFxPool;
	private SpawnPool sparkFxPool;
	private SpawnPool switchFxPool;
	private SpawnPool aimingFxPool;
	private SpawnPool sliceFxPool;
	private SpawnPool sparkleFxPool;
	private SpawnPool sandFxPool;

	/// <summary>
	/// Records which prefab indices already have a PrefabPool in the matching SpawnPool, so
	/// CreatePrefabPool runs only once per prefab.
	/// </summary>
	private List<int> particleCheck;
	private List<int> spriteCheck;
	private List<int> textCheck;
	private List<int> fruitCheck;
	private List<int> streakCheck;
	private List<int> iceCheck;
	private List<int> sparkCheck;
	private List<int> switchCheck;
	private List<int> aimingCheck;
	private List<int> sliceCheck;
	private List<int> sparkleCheck;
	private List<int> sandCheck;

	/// <summary>
	/// Fixed depths that the Play methods write into the spawn position's z, which sets draw order
	/// among the effects.
	/// </summary>
	private int		aimingFxZPos = 600;
	private int		fruitFxZPos = 600;
	private int		iceFxZPos = 600;
	private int		particleFxZPos = -30;
	private int		sandFxZPos = 600;
	private int		sliceFxZPos = 600;
	private int		sparkFxZPos = 600;
	private int		sparkleZPos = 600;
	private int		spriteFxZPos = 610;
	private int		streakFxZPos = 600;
	private int		switchFxZpos = 775;
	private int		textFxZPos = 590;

	/// <summary>
	/// DontDestroyOnLoad keeps this manager, and the particle pool parented under it, alive across
	/// scene loads.
	/// </summary>
	void Awake () {
		inst = this;
		DontDestroyOnLoad(this);
	}
	
	// Use this for initialization
	void Start () {
		// Every list is created here rather than at declaration, so no Play method may run before
		// Start.
		transform.localScale = new Vector3(Main.APP_SCALE, Main.APP_SCALE, 1);
		particles = new List<Transform>();
		desParticles = new List<Transform>();
		texts = new List<Transform>();
		desTexts = new List<Transform>();
		sprites = new List<Transform>();
		desSprites = new List<Transform>();
		fruits = new List<Transform>();
		desFruits = new List<Transform>();
		streaks = new List<Transform>();
		desStreaks = new List<Transform>();
		ices = new List<Transform>();
		desIces = new List<Transform>();
		sparks = new List<Transform>();
		desSparks = new List<Transform>();
		switchs = new List<Transform>();
		desSwitchs = new List<Transform>();
		aimings = new List<Transform>();
		desAimings = new List<Transform>();
		slices = new List<Transform>();
		desSlices = new List<Transform>();
		sparkles = new List<Transform>();
		desSparkle = new List<Transform>();
		sands = new List<Transform>();
		desSand = new List<Transform>();
		
		particleCheck = new List<int>();
		textCheck = new List<int>();
		spriteCheck = new List<int>();
		fruitCheck = new List<int>();
		streakCheck = new List<int>();
		iceCheck = new List<int>();
		sparkCheck = new List<int>();
		switchCheck = new List<int>();
		aimingCheck = new List<int>();
		sliceCheck = new List<int>();
		sparkleCheck = new List<int>();
		sandCheck = new List<int>();
	}
	
	// Update is called once per frame
	void Update () {
		// Unity's overloaded == treats destroyed objects as null, so instances destroyed elsewhere
		// are skipped instead of throwing.
		foreach (Transform particle in particles) {
			if (particle == null)
				continue;
			// A particle effect counts as finished only when its particle system has fully
			// stopped.
			if (particle.particleSystem.isStopped) {
				desParticles.Add(particle);
				particleFxPool.Despawn(particle);
			}
		}
		// Second pass: drops the despawned instances from the live list now that the iteration
		// above is over.
		foreach (Transform particle in desParticles) {
			if (particle == null)
				continue;
			particles.Remove(particle);
		}
		desParticles.Clear();
		
		foreach (Transform text in texts) {
			if (text == null)
				continue;
			// Text effects finish when the TextMesh child's animation is no longer playing.
			if (!text.FindChild("TextMesh").animation.isPlaying) {
				desTexts.Add(text);
				textFxPool.Despawn(text);
			}
		}
		foreach (Transform text in desTexts) {
			if (text == null)
				continue;
			texts.Remove(text);
		}
		desTexts.Clear();
		
		foreach (Transform sprite in sprites) {
			if (sprite == null)
				continue;
			if (!sprite.GetComponent<tk2dAnimatedSprite>().IsPlaying("run")) {
				desSprites.Add(sprite);
				spriteFxPool.Despawn(sprite);
			}
		}
		foreach (Transform sprite in desSprites) {
			if (sprite == null)
				continue;
			sprites.Remove(sprite);
		}
		desSprites.Clear();
		
		foreach (Transform fruit in fruits) {
			if (fruit == null)
				continue;
			// Only the top splash sprite is checked; the bottom one is started with the same speed
			// in PlayFruitFX.
			if (!fruit.FindChild("Splash").FindChild("SpriteTop").animation.isPlaying) {
				desFruits.Add(fruit);
				fruitFxPool.Despawn(fruit);
			}
		}
		foreach (Transform fruit in desFruits) {
			if (fruit == null)
				continue;
			fruits.Remove(fruit);
		}
		desFruits.Clear();
		
		foreach (Transform streak in streaks) {
			if (streak == null)
				continue;
			// A streak is done when its Boom sprite has stopped running and, if a Streak1 child
			// exists, that child's animation has stopped too.
			if (!streak.FindChild ("Boom").GetComponent<tk2dAnimatedSprite>().IsPlaying("run")) {
				// Skipping with continue keeps the instance in the list, so it is checked again
				// next frame.
				if ((streak.FindChild("Streak1") != null) && (streak.FindChild("Streak1").FindChild("Sprite").animation.isPlaying)) {
					continue;
				}
				desStreaks.Add(streak);
				streakFxPool.Despawn(streak);
			}
		}
		foreach (Transform streak in desStreaks) {
			if (streak == null)
				continue;
			streaks.Remove(streak);
		}
		desStreaks.Clear();
		
		foreach (Transform ice in ices) {
			if (ice == null)
				continue;
			// Ice despawns only when all four pieces have dropped below local y of -1000; one
			// piece still above keeps the whole effect alive.
			if (ice.FindChild("ice1").localPosition.y < -1000) {
				if (ice.FindChild("ice2").localPosition.y < -1000) {
					if (ice.FindChild("ice3").localPosition.y < -1000) {
						if (ice.FindChild("ice4").localPosition.y < -1000) {
							desIces.Add(ice);
							iceFxPool.Despawn(ice);
						}
					}
				}
			}
		}
		foreach (Transform ice in desIces) {
			if (ice == null)
				continue;
			ices.Remove(ice);
		}
		desIces.Clear();
		
		foreach (Transform spark in sparks) {
			if (spark == null)
				continue;
			if (!spark.FindChild("Sprite").GetComponent<tk2dAnimatedSprite>().IsPlaying("run")) {
				desSparks.Add(spark);
				sparkFxPool.Despawn(spark);
			}
		}
		foreach (Transform spark in desSparks) {
			if (spark == null)
				continue;
			sparks.Remove(spark);
		}
		desSparks.Clear();
		
		foreach (Transform s in switchs) {
			if (s == null)
				continue;
			// Only portals queued by ClearSwitchCubeFx are polled here, and they despawn once the
			// SwitchPortalIn clip has stopped.
			if (!s.FindChild("Anim").animation.IsPlaying("SwitchPortalIn")) {
				desSwitchs.Add(s);
				switchFxPool.Despawn (s);
			}
		}
		foreach (Transform s in desSwitchs) {
			if (s == null)
				continue;
			switchs.Remove(s);
		}
		desSwitchs.Clear();
		
		foreach (Transform aiming in aimings) {
			if (aiming == null)
				continue;
			// Both the target and its stroke animation must have stopped before the aiming effect
			// is despawned.
			if ((!aiming.FindChild("TargetMain").animation.isPlaying)&&(!aiming.FindChild("TargetMain").FindChild("TargetStroke").animation.isPlaying)) {
				desAimings.Add(aiming);
				aimingFxPool.Despawn (aiming);
			}
		}
		foreach (Transform aiming in desAimings) {
			if (aiming == null)
				continue;
			aimings.Remove(aiming);
		}
		desAimings.Clear();
		
		foreach(Transform slice in slices) {
			if (slice == null)
				continue;
			if (!slice.FindChild("Streak1").FindChild("Sprite").animation.IsPlaying("SliceOneFruitAnim")) {
				desSlices.Add(slice);
				sliceFxPool.Despawn(slice);
			}
		}
		foreach (Transform slice in desSlices) {
			if (slice == null)
				continue;
			slices.Remove(slice);
		}
		desSlices.Clear();
		
		foreach (Transform s in sparkles) {
			if (s == null)
				continue;
			if (!s.GetComponent<tk2dAnimatedSprite>().IsPlaying("noloop")) {
				desSparkle.Add(s);
				sparkleFxPool.Despawn(s);
			}
		}
		foreach (Transform s in desSparkle) {
			if (s == null)
				continue;
			sparkles.Remove(s);
		}
		desSparkle.Clear();
		
		foreach (Transform s in sands) {
			if (s == null)
				continue;
			// Sand finishes when its Top piece falls below local y of -1000, as with ice.
			if (s.FindChild("Top").localPosition.y < -1000) {
				desSand.Add(s);
				sandFxPool.Despawn(s);
			}
		}
		foreach (Transform s in desSand) {
			if (s == null)
				continue;
			sands.Remove(s);
		}
		desSand.Clear();
	}

	/// <summary>
	/// Convenience overload that unpacks the vector; the z given here is ignored, as the other
	/// overload uses particleFxZPos.
	/// </summary>
	public void PlayParticleFX(PARTICLE_FX_TYPE type, Vector3 position) {
		PlayParticleFX(type, position.x, position.y, position.z);
	}

	public void PlayParticleFX(PARTICLE_FX_TYPE type, float x, float y, float z) {
		// The particle pool sits under this persistent manager, while the pools in the other Play
		// methods are parented to the scene that is current when they are created.
		if (particleFxPool == null) {
			particleFxPool = PoolManager.Pools.Create("particleFx");
			particleFxPool.transform.parent = transform;
			particleFxPool.transform.localScale = Vector3.one;
		}
		// The enum's integer value indexes the prefab array, so a value outside the array throws.
		Transform t = particleFxPrefabs[(int)type];
		if (!particleCheck.Contains((int)type)) {
			particleCheck.Add((int)type);
			PrefabPool prefabPool = new PrefabPool(t);
			particleFxPool.CreatePrefabPool(prefabPool);
		}
		// The caller's z is replaced by the fixed particle depth.
		Vector3 position = new Vector3(x, y, particleFxZPos);
		Transform ps = particleFxPool.Spawn(t, position, Quaternion.identity);
		ps.localScale = Vector3.one;
		// Play is called explicitly because pooled instances are reused, and Update tells finished
		// instances apart by isStopped.
		ps.particleSystem.Play();
		particles.Add(ps);
	}
	
	public void PlayTextFX(TEXT_FX_TYPE type, float x, float y, string customText = null) {
		if (textFxPool == null) {
			textFxPool = PoolManager.Pools.Create("textFx");
			// This pool and the later lazily created pools are parented to whichever scene is
			// current when they are first created.
			textFxPool.transform.parent = SceneManager.inst.currentScene.transform;
			textFxPool.transform.localScale = Vector3.one;
		}
		Transform t = textFxPrefabs[(int)type];
		if (!textCheck.Contains((int)type)) {
			textCheck.Add((int)type);
			PrefabPool prefabPool = new PrefabPool(t);
			textFxPool.CreatePrefabPool(prefabPool);
		}
		// Starting from the prefab's position keeps nothing from it here, since x, y and z are all
		// overwritten.
		Vector3 position = t.position;
		position.x = x;
		position.y = y;
		position.z = textFxZPos;
		Transform tf = textFxPool.Spawn (t, position, Quaternion.identity);
		// Passing null keeps the prefab's text; Commit is needed for a tk2d text mesh to rebuild
		// with the new string.
		if (customText != null) {
			tk2dTextMesh textMesh = tf.FindChild("TextMesh").GetComponent<tk2dTextMesh>();
			textMesh.text = customText;
			textMesh.Commit();
		}
		tf.parent = textFxPool.transform;
		// Set after reparenting to the pool, so the scale of 2 is relative to the pool transform.
		tf.localScale = Vector3.one * 2;
		texts.Add (tf);
	}
	
	public void PlaySpriteFX(SPRITE_FX_TYPE type, float x, float y, string customText = null, Transform boosterCube = null, float customScale = 1) {
		if (spriteFxPool == null) {
			spriteFxPool = PoolManager.Pools.Create("spriteFx");
			spriteFxPool.transform.parent = SceneManager.inst.currentScene.transform;
			spriteFxPool.transform.localScale = Vector3.one;
		}
		Transform t = spriteFxPrefabs[(int)type];
		if (!spriteCheck.Contains((int)type)) {
			spriteCheck.Add((int)type);
			PrefabPool prefabPool = new PrefabPool(t);
			spriteFxPool.CreatePrefabPool(prefabPool);
		}
		Vector3 position = t.position;
		// Without a booster cube, x and y are used as a position; with one, y becomes an offset
		// above the cube and x is ignored.
		if (boosterCube == null) {
			position.x = x;
			position.y = y;
			position.z = spriteFxZPos;
		} else {
			position.x = boosterCube.position.x;
			// For example, y = 10 and APP_SCALE = 2 give 90 units above the cube, and the z of
			// cube minus 0.1 draws the effect just in front of it.
			position.y = boosterCube.position.y + (35 + y) * Main.APP_SCALE;
			position.z = boosterCube.position.z - 0.1f;
		}
		Transform sf = spriteFxPool.Spawn (t, position, Quaternion.identity);
		if (boosterCube == null) {
			// Scales uniformly by the prefab's x scale, so customScale applies only in the
			// booster-cube case.
			sf.localScale = Vector3.one * t.localScale.x;
		} else {
			sf.localScale = Vector3.one * customScale;
		}
		sf.GetComponent<tk2dAnimatedSprite>().Play("run");
		sf.parent = spriteFxPool.transform;
		sprites.Add (sf);
	}
	
	public void PlayStreakFX(STREAK_FX_TYPE type, float x, float y, float scale = 1) {
		if (streakFxPool == null) {
			streakFxPool = PoolManager.Pools.Create("streakFx");
			streakFxPool.transform.parent = SceneManager.inst.currentScene.transform;
			streakFxPool.transform.localScale = Vector3.one;
		}
		Transform t = streakFxPrefabs[(int)type];
		// The COLOR branch assigns the same value that index already holds, so the index always
		// equals the enum value.
		int index = (int)type;
		if (type == STREAK_FX_TYPE.COLOR) {
			index = (int)STREAK_FX_TYPE.COLOR;
		}
		if (!streakCheck.Contains(index)) {
			streakCheck.Add(index);
			PrefabPool prefabPool = new PrefabPool(t);
			streakFxPool.CreatePrefabPool(prefabPool);
		}
		Vector3 position = t.position;
		position.x = x;
		position.y = y;
		position.z = streakFxZPos;
		Transform st = streakFxPool.Spawn(t, position, Quaternion.identity);
		st.localScale = Vector3.one * scale;
		st.FindChild("Boom").GetComponent<tk2dAnimatedSprite>().Play("run");
		st.parent = streakFxPool.transform;
		streaks.Add(st);
		// Each bomb kind picks a board sound; STREAK_FX_TYPE values not listed play no sound.
		switch (type) {
		case STREAK_FX_TYPE.VERTICAL:
		case STREAK_FX_TYPE.HORISONTAL:
			AudioManager.inst.PlayBoardSfx(BOARD_SFX.BOMB_VH);
			break;
		case STREAK_FX_TYPE.SURROUND:
			AudioManager.inst.PlayBoardSfx(BOARD_SFX.BOMB_S);
			break;
		case STREAK_FX_TYPE.COLOR:
			AudioManager.inst.PlayBoardSfx(BOARD_SFX.BOMB_CB);
			break;
		case STREAK_FX_TYPE.GRANDCROSS:
			AudioManager.inst.PlayBoardSfx(BOARD_SFX.BOMB_VH);
			// GRANDCROSS plays both the vertical-horizontal and the surround sounds, the second
			// with an extra argument of 0.274.
			AudioManager.inst.PlayBoardSfx(BOARD_SFX.BOMB_S, 0.274f);
			break;
		}
	}
	
	public void PlayFruitFX(int type, float x, float y, bool slice = true, bool splash = true, bool inBoosterUnlock = false, float z = -2f) {
		if (fruitFxPool == null) {
			fruitFxPool = PoolManager.Pools.Create("fruitFx");
			fruitFxPool.transform.parent = SceneManager.inst.currentScene.transform;
			fruitFxPool.transform.localScale = Vector3.one;
		}
		Transform t = fruitFxPrefabs[type];
		if (!fruitCheck.Contains(type)) {
			fruitCheck.Add(type);
			PrefabPool prefabPool = new PrefabPool(t);
			fruitFxPool.CreatePrefabPool(prefabPool);
		}
		Vector3 position = t.position;
		position.x = x;
		// This spawn position is replaced right after spawning, because both branches below assign
		// ft.position outright.
		position.y = y - 30 * Main.APP_SCALE;
		Transform ft = fruitFxPool.Spawn(t, position, Quaternion.identity);
		// Booster-unlock fruit is larger and uses the caller's z; otherwise it uses the fixed
		// fruit depth and the z parameter is ignored.
		if (inBoosterUnlock) {
			ft.localScale = new Vector3(0.8f, 0.8f, 1);
			ft.position = new Vector3(x, y, z);
		} else {
			ft.localScale = new Vector3(0.55f, 0.55f, 1);
			ft.position = new Vector3(x, y, fruitFxZPos);
		}
		if (splash) {
			// Random.value lies in 0 to 1, so the splash plays at 0.5 to 1.0 speed, with the same
			// speed on both halves so they stay in step.
			float scale = 0.5f + UnityEngine.Random.value * 0.5f;
			ft.FindChild("Splash").FindChild("SpriteTop").animation["SplatLarge"].speed = scale;
			ft.FindChild("Splash").FindChild("SpriteBot").animation["SplatLarge"].speed = scale;
			ft.FindChild("Splash").FindChild("SpriteTop").animation.Play();
			ft.FindChild("Splash").FindChild("SpriteBot").animation.Play();
			// The splash gets a random size of 1 to 1.4 and a random spin of up to 360 degrees.
			// Rotate adds to whatever rotation the reused splash child already has.
			float s = 1 + UnityEngine.Random.value * 0.4f;
			float r = UnityEngine.Random.value * 360;
			ft.FindChild("Splash").transform.localScale = new Vector3(s, s, 1);
			ft.FindChild("Splash").transform.Rotate(Vector3.forward * r);
		} else {
			ft.FindChild ("Splash").transform.localScale = new Vector3(0, 0, 1);
		}
		// Reset lets reused Top and Bot halves begin falling again from a fresh state, and their
		// scale is restored to 1.
		if (slice) {
			ft.FindChild("Top").GetComponent<Falling>().reset();
			ft.FindChild("Top").localScale = new Vector3(1, 1, 1);
			ft.FindChild("Bot").GetComponent<Falling>().reset();
			ft.FindChild("Bot").localScale = new Vector3(1, 1, 1);
			ft.FindChild("Top").renderer.enabled = true;
			ft.FindChild("Bot").renderer.enabled = true;
		} else {
			ft.FindChild("Top").renderer.enabled = false;
			ft.FindChild("Bot").renderer.enabled = false;
		}
		ft.parent = fruitFxPool.transform;
		fruits.Add(ft);
	}
	
	public void PlayIceBreak(ICE_FX_TYPE type, float x, float y, Transform boosterCube = null) {
		if (iceFxPool == null) {
			iceFxPool = PoolManager.Pools.Create("iceFx");
			iceFxPool.transform.parent = SceneManager.inst.currentScene.transform;
			iceFxPool.transform.localScale = Vector3.one;
		}
		Transform t = iceFxPrefabs[(int)type];
		if (!iceCheck.Contains((int)type)) {
			iceCheck.Add((int)type);
			PrefabPool prefabPool = new PrefabPool(t);
			iceFxPool.CreatePrefabPool(prefabPool);
		}
		Vector3 position = t.position;
		if (boosterCube == null) {
			position.x = x;
			position.y = y - 35 * Main.APP_SCALE;
			position.z = iceFxZPos;
		} else {
			position.x = boosterCube.position.x;
			position.y = boosterCube.position.y;
			position.z = boosterCube.position.z - 0.1f;
		}
		Transform s = iceFxPool.Spawn(t, position, Quaternion.identity);
		if (boosterCube == null) {
			s.localScale = new Vector3(0.5f, 0.5f, 1);
		} else {
			s.localScale = Vector3.one * 0.65f;
		}
		s.FindChild("ice1").GetComponent<Falling>().reset();
		s.FindChild("ice2").GetComponent<Falling>().reset();
		s.FindChild("ice3").GetComponent<Falling>().reset();
		s.FindChild("ice4").GetComponent<Falling>().reset();
		s.parent = iceFxPool.transform;
		ices.Add (s);
	}
	
	/// <summary>
	/// Draws a spark from startTile toward endTile by stretching and rotating one sprite placed at
	/// the start tile.
	/// </summary>
	public void PlaySparkEffect(GameScene.Data.Board.NormalBoardTile startTile, GameScene.Data.Board.NormalBoardTile endTile) {
		Vector3 startPos = startTile.TileSceneObject.transform.position;
		Vector3 endPos = endTile.TileSceneObject.transform.position;
		if (sparkFxPool == null) {
			sparkFxPool = PoolManager.Pools.Create("sparkFx");
			sparkFxPool.transform.parent = SceneManager.inst.currentScene.transform;
			sparkFxPool.transform.localScale = Vector3.one;
		}
		Transform t = sparkFxPrefabs[0];
		if (!sparkCheck.Contains(0)) {
			sparkCheck.Add(0);
			PrefabPool prefabPool = new PrefabPool(t);
			sparkFxPool.CreatePrefabPool(prefabPool);
		}
		Vector3 position = t.position;
		position.x = startPos.x;
		position.y = startPos.y;
		position.z = sparkFxZPos;
		Transform s = sparkFxPool.Spawn(t, position, Quaternion.identity);
		// The length is measured in board grid cells. For example, from (2,3) to (5,7) it is
		// sqrt(9+16) = 5, so the sprite is stretched to 5 times its x scale.
		float difDistance = Mathf.Sqrt(Mathf.Pow(endTile.PositionInBoard.x - startTile.PositionInBoard.x, 2) + Mathf.Pow(endTile.PositionInBoard.y - startTile.PositionInBoard.y, 2));
		s.FindChild("Sprite").GetComponent<tk2dAnimatedSprite>().Play("run");
		s.localScale = new Vector3(difDistance, 1, 1);
		// The angle comes from scene positions, not grid positions, and is converted to degrees.
		// Spawning with an identity rotation makes Rotate give this absolute angle.
		float angle = Mathf.Atan2(endPos.y - startPos.y, endPos.x - startPos.x);
		s.Rotate(Vector3.forward * (angle*180/Mathf.PI));
		s.parent = sparkFxPool.transform;
		sparks.Add (s);
	}
	
	/// <summary>
	/// Portal effects are never added to the polled list here; they stay spawned until
	/// ClearSwitchCubeFx closes them.
	/// </summary>
	public void PlaySwitchCubeFx(GameScene.Data.Board.NormalBoardTile tile, bool startPortal) {
		Vector3 tilePos = tile.TileSceneObject.transform.position;
		if (switchFxPool == null) {
			switchFxPool = PoolManager.Pools.Create("switchFx");
			switchFxPool.transform.parent = SceneManager.inst.currentScene.transform;
			switchFxPool.transform.localScale = Vector3.one;
		}
		// Element 0 of the prefab array is the start portal and element 1 is the end portal.
		int type = startPortal ? 0 : 1;
		Transform t = switchCubeFxPrefabs[type];
		if (!switchCheck.Contains(type)) {
			switchCheck.Add(type);
			PrefabPool prefabPool = new PrefabPool(t);
			switchFxPool.CreatePrefabPool(prefabPool);
		}
		Vector3 position = t.position;
		position.x = tilePos.x;
		position.y = tilePos.y;
		position.z = switchFxZpos;
		Transform pf = switchFxPool.Spawn(t, position, Quaternion.identity);
		pf.FindChild("Anim").animation.Play("SwitchPortalOut");
		pf.parent = switchFxPool.transform;
		pf.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Plays the closing clip on every instance in the switch pool and queues each one, so Update
	/// despawns them when SwitchPortalIn ends.
	/// </summary>
	public void ClearSwitchCubeFx() {
		if (switchFxPool != null) {
			foreach (Transform pf in switchFxPool) {
				pf.FindChild("Anim").animation.Play("SwitchPortalIn");
				switchs.Add (pf);
			}
		}
	}
	
	/// <summary>
	/// Picks the clip from the tile's layers. A non-null layer 0 means ice; otherwise layer 1's
	/// cube type chooses it, and any other type leaves the name empty.
	/// </summary>
	public void PlayAimingFx (GameScene.Data.Board.NormalBoardTile tile) {
		Vector3 tilePos = tile.TileSceneObject.transform.position;
		if (aimingFxPool == null) {
			aimingFxPool = PoolManager.Pools.Create("aimingFx");
			aimingFxPool.transform.parent = SceneManager.inst.currentScene.transform;
			aimingFxPool.transform.localScale = Vector3.one;
		}
		Transform t = aimingFxPrefabs[0];
		if (!aimingCheck.Contains(0)) {
			aimingCheck.Add(0);
			PrefabPool prefabPool = new PrefabPool(t);
			aimingFxPool.CreatePrefabPool(prefabPool);
		}
		Vector3 position = t.position;
		position.x = tilePos.x;
		position.y = tilePos.y;
		position.z = aimingFxZPos;
		Transform af = aimingFxPool.Spawn(t, position, Quaternion.identity);
		string animAiming = string.Empty;
		// When layer 0 is null, layer 1 is read without a check, so a tile with both layers null
		// throws here.
		if (tile.LayerCubeData[0] == null) {
			switch (tile.LayerCubeData[1].Type) {
			case CubeType.Block:
			case CubeType.Block2:
			case CubeType.Block3:
			case CubeType.Block4:
				animAiming = "Aiming_Blocker";
				break;
			case CubeType.BlastBlock:
				animAiming = "Aiming_BlastBlocker";
				break;
			case CubeType.Chocolate:
				animAiming = "Aiming_SandCastle";
				break;
			case CubeType.CrackedIceMaker:
			case CubeType.IceMaker:
				animAiming = "Aiming_IceMaker";
				break;
			}
		} else {
			animAiming = "Aiming_Ice";
		}
		af.FindChild("TargetMain").animation.Play(animAiming);
		// Storing the chosen clip on the Animation lets RemoveAimingFx find this tile's effect by
		// clip name.
		af.FindChild("TargetMain").animation.clip = af.FindChild("TargetMain").animation.GetClip(animAiming);
		af.FindChild("TargetMain").FindChild("TargetStroke").animation.Play("AimingStroke");
		af.parent = aimingFxPool.transform;
		af.localScale = t.localScale;
	}
	
	/// <summary>
	/// Plays a trigger animation on the aiming effects whose clip matches this tile's obstacle and
	/// a no-trigger animation on all others, then queues every one for despawning.
	/// </summary>
	public void RemoveAimingFx(GameScene.Data.Board.NormalBoardTile tile) {
		if (aimingFxPool != null) {
			string animAiming = string.Empty;
			// A null tile leaves the name empty, so every effect takes the no-trigger branch.
			if (tile != null) {
				if (tile.LayerCubeData[0] == null) {
					switch (tile.LayerCubeData[1].Type) {
					case CubeType.Block:
					case CubeType.Block2:
					case CubeType.Block3:
					case CubeType.Block4:
						animAiming = "Aiming_Blocker";
						break;
					case CubeType.BlastBlock:
						animAiming = "Aiming_BlastBlocker";
						break;
					case CubeType.Chocolate:
						animAiming = "Aiming_SandCastle";
						break;
					case CubeType.CrackedIceMaker:
					case CubeType.IceMaker:
						animAiming = "Aiming_IceMaker";
						break;
					}
				} else {
					animAiming = "Aiming_Ice";
				}
			}
			// Enumerating the pool visits its spawned instances, so this affects every aiming
			// effect, not just one.
			foreach (Transform af in aimingFxPool) {
				Debug.Log("Anim name :" + af.FindChild("TargetMain").animation.clip.name);
				// Matching is by clip name, so every effect sharing the same obstacle kind as this
				// tile takes the trigger branch.
				if (af.FindChild("TargetMain").animation.clip.name == animAiming && tile != null) {
					af.FindChild("TargetMain").animation.Play("AimingTrigger");
					af.FindChild("TargetMain").FindChild("TargetStroke").animation.Play("AimingStrokeTrigger");
				} else {
					af.FindChild("TargetMain").animation.Play("AimingNoTrigger");
					af.FindChild("TargetMain").FindChild("TargetStroke").animation.Play("AimingNoTrigger");
				}
				// The Contains check stops the same instance from being queued twice when this is
				// called repeatedly.
				if (!aimings.Contains(af)) {
					aimings.Add(af);
				}
			}
		}
	}
	
	public void PlaySliceFx(GameScene.Data.Board.NormalBoardTile tile, Transform unlockBoosterObject = null) {
		// With a booster object the tile is not read at all, so tile may be null in that case.
		Vector3 tilePos = Vector3.zero;
		tilePos.x = 0;
		tilePos.y = 0;
		if (unlockBoosterObject == null) {
			tilePos = tile.TileSceneObject.transform.position;
		}
		if (sliceFxPool == null) {
			sliceFxPool = PoolManager.Pools.Create("sliceFx");
			sliceFxPool.transform.parent = SceneManager.inst.currentScene.transform;
			sliceFxPool.transform.localScale = Vector3.one;
		}
		Transform t = sliceFxPrefabs[0];
		if (!sliceCheck.Contains(0)) {
			sliceCheck.Add(0);
			PrefabPool prefabPool = new PrefabPool(t);
			sliceFxPool.CreatePrefabPool(prefabPool);
		}
		Vector3 position = t.position;
		// Next to a booster object, the slice sits 35 scaled units above it and 1.5 in front of
		// it, and is drawn 1.2 times larger.
		if (unlockBoosterObject == null) {
			position.x = tilePos.x;
			position.y = tilePos.y;
			position.z = sliceFxZPos;
		} else {
			position.x = unlockBoosterObject.position.x;
			position.y = unlockBoosterObject.position.y + 35 * Main.APP_SCALE;
			position.z = unlockBoosterObject.position.z - 1.5f;
		}
		Transform sf = sliceFxPool.Spawn(t, position, Quaternion.identity);
		sf.FindChild("Streak1").FindChild("Sprite").animation.Play("SliceOneFruitAnim");
		if (unlockBoosterObject == null) {
			sf.localScale = Vector3.one;
		} else {
			sf.localScale = Vector3.one * 1.2f;
		}
		// Floor of Random.value times 2 is normally 0 or 1, giving an angle in -45 to 45 or 135 to
		// 225 degrees. For example, values 0.7 then 0.5 give -45 + 180 + 45 = 180.
		sf.localEulerAngles = new Vector3(0, 0, (-45 + 180 * Mathf.Floor(UnityEngine.Random.value*2) + UnityEngine.Random.value*90));
		sf.parent = sliceFxPool.transform;
		slices.Add(sf);
	}
	
	/// <summary>
	/// Plays the one-shot noloop sprite at startPos; Update despawns it when that clip stops.
	/// </summary>
	public void PlaySparkleFX(Vector3 startPos) {
		if (sparkleFxPool == null) {
			sparkleFxPool = PoolManager.Pools.Create("sparkleFx");
			sparkleFxPool.transform.parent = SceneManager.inst.currentScene.transform;
			sparkleFxPool.transform.localScale = Vector3.one;
		}
		Transform t = sparkleFxPrefabs[0];
		if (!sparkleCheck.Contains(0)) {
			sparkleCheck.Add(0);
			PrefabPool prefabPool = new PrefabPool(t);
			sparkleFxPool.CreatePrefabPool(prefabPool);
		}
		Vector3 position = t.position;
		position.x = startPos.x;
		position.y = startPos.y;
		position.z = sparkleZPos;
		Transform b = sparkleFxPool.Spawn(t, position, Quaternion.identity);
		b.localScale = Vector3.one;
		b.GetComponent<tk2dAnimatedSprite>().Play("noloop");
		b.parent = sparkleFxPool.transform;
		sparkles.Add(b);
	}

	/// <summary>
	/// Spawns a sand burst below startPos whose Top piece is reset to fall; Update despawns it once
	/// that piece drops below -1000.
	/// </summary>
	public void PlaySandFX(Vector3 startPos) {
		if (sandFxPool == null) {
			sandFxPool = PoolManager.Pools.Create("sandFx");
			sandFxPool.transform.parent = SceneManager.inst.currentScene.transform;
			sandFxPool.transform.localScale = Vector3.one;
		}
		Transform t = sandFxPrefabs[0];
		if (!sandCheck.Contains(0)) {
			sandCheck.Add(0);
			PrefabPool prefabPool = new PrefabPool(t);
			sandFxPool.CreatePrefabPool(prefabPool);
		}
		Vector3 position = t.position;
		position.x = startPos.x;
		// The same 35 scaled-unit downward offset is used for ice, so both effects line up with a
		// tile.
		position.y = startPos.y - 35 * Main.APP_SCALE;
		position.z = sandFxZPos;
		Transform b = sandFxPool.Spawn(t, position, Quaternion.identity);
		b.localScale = new Vector3(0.5f, 0.5f, 1);
		b.FindChild("Top").GetComponent<Falling>().reset ();
		b.parent = sandFxPool.transform;
		sands.Add(b);
	}
}
