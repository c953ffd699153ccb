/*
 * Creates, tracks and removes the on-screen cubes, taking instances from the "CubePool" spawn pool
 * and keeping shared state in cubeList, timeBombList and crusherClamList. Start must run before
 * any spawn, since it fetches the pool and loads the type-to-config map from CubeConfig.xml. The
 * spawn variants all build a GenericCube, pick the prefab whose index equals the CubeType value,
 * register time bombs with TimeBombCountDown and reset the Sprite child; they differ in visibility
 * and starting height. DeSpawnCube undoes that registration, and the time bomb methods update
 * counters, labels and shake animations through SetAnimState.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameScene.Data.Board;
using GameScene.Data.GameObject.Cubes;

public class CubeManager : MonoBehaviour {

	#region public properties
	/// <summary>
	/// Set in Awake, so other scripts can use it once this Awake has run; a second instance would
	/// overwrite it.
	/// </summary>
	public static CubeManager inst;
	/// <summary>
	/// Indexed by (int)CubeType, so the array order must follow the enum values.
	/// </summary>
	public Transform[] CubePrefabs;
	private SpawnPool cubePool;
	#endregion
	
	#region public gameobject properties
	
	#endregion
	
	#region public data properties
	/// <summary>
	/// Filled by LoadCubeConfig; the tile spawn methods look up the cube's TileLayer here and throw
	/// KeyNotFoundException for a type with no entry.
	/// </summary>
	public Dictionary<CubeType,CubeConfig> cubeConfigList;
	public List<GenericCube> cubeList = new List<GenericCube>();
	/// <summary>
	/// Remaining turns per live time bomb, keyed by cube instance; added at spawn, removed in
	/// DeSpawnCube.
	/// </summary>
	public Dictionary<GenericCube,int> timeBombList = new Dictionary<GenericCube, int>();
	/// <summary>
	/// Board positions each crusher clam reaches, keyed by its Mid-layer cube.
	/// </summary>
	public Dictionary<GenericCube,List<Vector2>> crusherClamList = new Dictionary<GenericCube, List<Vector2>>();
	/// <summary>
	/// Starting count given to each time bomb spawned after it is set.
	/// </summary>
	public int TimeBombCountDown{get; set;}
	/// <summary>
	/// Counters at or below this make the bomb shake and lock its animation in SetAnimState.
	/// </summary>
	public const int TIMEBOMB_ALERT_COUNT = 3;
	#endregion
	
	#region monobehaviour
	void Awake () {
		inst = this;
	}
	
	// Use this for initialization
	void Start () {
		cubeConfigList = new Dictionary<CubeType, CubeConfig>();
		timeBombList = new Dictionary<GenericCube, int>();

		if (cubePool == null)
		{
			cubePool = PoolManager.Pools["CubePool"];
			cubePool.transform.localScale = Vector3.one;
		}

		LoadCubeConfig();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	#endregion

	#region private method
	
	/// <summary>
	/// Each config Name is parsed into a CubeType, a later entry with the same type replacing an
	/// earlier one. Enum.Parse also accepts numeric strings and comma-joined names; the IsDefined
	/// check logs numbers matching no member while letting comma-joined names through. An unknown
	/// name makes Enum.Parse throw ArgumentException, which is logged and stops the remaining
	/// entries. An empty or missing file leaves the map empty.
	/// </summary>
	private void LoadCubeConfig()
	{
		
		string xmlString = XML.LoadAppBundleXML("CubeConfig/CubeConfig.xml");
		if (!string.IsNullOrEmpty(xmlString))
		{
			try
			{
				CubesConfigData cubeConfigData = XML.DeserializeObject(xmlString,"CubesConfigData") as CubesConfigData;
				foreach(CubeConfig cubeConfig in cubeConfigData.cubesConfig)
				{
					CubeType type = (CubeType)System.Enum.Parse(typeof(CubeType), cubeConfig.Name );
					
					if(System.Enum.IsDefined(typeof(CubeType), type) | type.ToString().Contains(","))
					{
						cubeConfigList[type] = cubeConfig;
						
					}else{
						UnityEngine.Debug.LogError( cubeConfig.Name + " is not a member of the enumeration." );
					}
				}
			}catch(System.ArgumentException)
			{
				Debug.LogError("Cann't deserializeObject CubeConfig.xml.");
			}
		}
		
	}
	
	#endregion
	
	#region public method
		
	/// <summary>
	/// Spawns a visible cube at its PositionInScene. Time bombs get the current TimeBombCountDown
	/// in timeBombList and on their Text label, which plays TimeBombTextReset when that clip
	/// exists.
	/// </summary>
	public GenericCube SpawnCube(CubeType cubeType, Vector2 position)
	{

		Vector3 cubeScale = new Vector3(0.6f,0.6f,1f);
		GenericCube cube =new GenericCube();
		cube.Type = cubeType;
		cube.PositionInBoard = position;

		Transform objectTransform = cubePool.Spawn(CubePrefabs[(int)cubeType],CubePrefabs[(int)cubeType].position,Quaternion.identity) ;
		cube.cubeSprite = objectTransform.gameObject.GetComponent<tk2dSprite>();
		// The tk2dSprite sits either on the root or on a child named Sprite; that child is reset
		// below, so it must exist in either case.
		if (cube.cubeSprite == null)
		{
			cube.cubeSprite 		= objectTransform.FindChild("Sprite").GetComponent<tk2dSprite>();
		}

		//determine if it's time bomb cube, if it was , we add it into bomb list
		if((int)cubeType>= (int)CubeType.AppleTimeBomb && (int)cubeType <= (int)CubeType.MangoTimeBomb){
			timeBombList.Add(cube, TimeBombCountDown);
			if(cube.cubeSprite.transform.FindChild("Text") != null)
			{
				tk2dTextMesh txt = cube.cubeSprite.transform.FindChild("Text").GetComponent<tk2dTextMesh>();
				txt.text = TimeBombCountDown.ToString();
				txt.Commit();

				Animation cubeAnimation = txt.gameObject.GetComponent<Animation>();
				if(cubeAnimation.GetClip("TimeBombTextReset") != null)
				{
					cubeAnimation.Play("TimeBombTextReset");
				}
			}
			
			if (objectTransform != null)
			{
				CubeAnim cubeAnim = (CubeAnim)objectTransform.gameObject.GetComponent("CubeAnim");
				if (cubeAnim != null)
				{

					cubeAnim.cubeType = cubeType;

				}
			}
		}

		((objectTransform.GetComponentInChildren<tk2dSprite>()) as Component).renderer.enabled = true;
		cube.SceneObject = objectTransform;
		// Pooled instances are reused, so the Sprite child's position, rotation and colour are
		// reset on every spawn.
		cube.SceneObject.FindChild("Sprite").localPosition = new Vector3(0f,0f,-0.5f);
		cube.SceneObject.FindChild("Sprite").localEulerAngles = Vector3.zero;
		((tk2dSprite)((cube.SceneObject.FindChild("Sprite")as Component).GetComponent("tk2dSprite"))).color = new Color(255f,255f,255f,255f);
		cube.SceneObject.localScale = cubeScale;
		cube.SceneObject.localPosition = cube.PositionInScene;
		cube.cubeSprite.transform.localScale = Vector3.one;
		cubeList.Add(cube);

		return cube;
	}

	/// <summary>
	/// Spawns a hidden cube whose transform starts yOffset above its scene position.
	/// </summary>
	public GenericCube SpawnCubeForPortal(CubeType cubeType, Vector2 position, float yOffset)
	{
		
		Vector3 cubeScale = new Vector3(0.6f,0.6f,1f);
		GenericCube cube =new GenericCube();
		cube.Type = cubeType;
		cube.PositionInBoard = position;
		
		Transform objectTransform = cubePool.Spawn(CubePrefabs[(int)cubeType],CubePrefabs[(int)cubeType].position,Quaternion.identity) ;

		((objectTransform.GetComponentInChildren<tk2dSprite>()) as Component).renderer.enabled = false;
		cube.cubeSprite = objectTransform.gameObject.GetComponent<tk2dSprite>();
		if (cube.cubeSprite == null)
		{
			cube.cubeSprite 		= objectTransform.FindChild("Sprite").GetComponent<tk2dSprite>();
		}
		//determine if it's time bomb cube, if it was , we add it into bomb list
		if((int)cubeType>= (int)CubeType.AppleTimeBomb && (int)cubeType <= (int)CubeType.MangoTimeBomb){
			timeBombList.Add(cube, TimeBombCountDown);
			if(cube.cubeSprite.transform.FindChild("Text") != null)
			{
				tk2dTextMesh txt = cube.cubeSprite.transform.FindChild("Text").GetComponent<tk2dTextMesh>();
				txt.text = timeBombList[cube].ToString();
				txt.Commit();
				
				Animation cubeAnimation = txt.gameObject.GetComponent<Animation>();
				if(cubeAnimation.GetClip("TimeBombTextReset") != null)
				{
					cubeAnimation.Play("TimeBombTextReset");
				}
			}
			if (objectTransform != null)
			{
				CubeAnim cubeAnim = (CubeAnim)objectTransform.gameObject.GetComponent("CubeAnim");
				if (cubeAnim != null)
				{
					
					cubeAnim.cubeType = cubeType;
					
				}
			}
		}
		cube.SceneObject = objectTransform;
		cube.SceneObject.FindChild("Sprite").localPosition = new Vector3(0f,0f,-0.5f);
		cube.SceneObject.FindChild("Sprite").localEulerAngles = Vector3.zero;
		((tk2dSprite)((cube.SceneObject.FindChild("Sprite")as Component).GetComponent("tk2dSprite"))).color = new Color(255f,255f,255f,255f);

		cube.SceneObject.localScale = cubeScale;
		Vector3 cubePosition = cube.PositionInScene;
		cube.PositionInScene = cubePosition;
		// PositionInScene was written back before this line, so it keeps the unshifted value: with
		// y 2 and yOffset 1.5 the transform starts at 3.5 while PositionInScene stays 2.
		cubePosition.y = cubePosition.y + yOffset;



		cube.SceneObject.localPosition = cubePosition;
		cube.cubeSprite.transform.localScale = Vector3.one;
		cubeList.Add(cube);

		return cube;
	}

	//如果不想播產生的動畫,請用此函式
	public GenericCube SpawnCubeForDrop(CubeType cubeType, Vector2 position, float yOffset)
	{
		// Unlike the portal variant, the offset goes into PositionInScene itself, so the stored
		// position and the transform both start yOffset higher; the cube is hidden too.
		Vector3 cubeScale = new Vector3(0.6f,0.6f,1f);
		GenericCube cube =new GenericCube();
		cube.Type = cubeType;
		cube.PositionInBoard = position;
		cube.PositionInScene = new Vector3(cube.PositionInScene.x, cube.PositionInScene.y + yOffset, cube.PositionInScene.z);



		Transform objectTransform = cubePool.Spawn(CubePrefabs[(int)cubeType],CubePrefabs[(int)cubeType].position,Quaternion.identity) ;
		cube.cubeSprite = objectTransform.gameObject.GetComponent<tk2dSprite>();
		if (cube.cubeSprite == null)
		{
			cube.cubeSprite = objectTransform.FindChild("Sprite").GetComponent<tk2dSprite>();
		}
		
		//determine if it's time bomb cube, if it was , we add it into bomb list
		if((int)cubeType>= (int)CubeType.AppleTimeBomb && (int)cubeType <= (int)CubeType.MangoTimeBomb){
			timeBombList.Add(cube, TimeBombCountDown);
			if(cube.cubeSprite.transform.FindChild("Text") != null)
			{
				tk2dTextMesh txt = cube.cubeSprite.transform.FindChild("Text").GetComponent<tk2dTextMesh>();
				txt.text = TimeBombCountDown.ToString();
				txt.Commit();
				
				Animation cubeAnimation = txt.gameObject.GetComponent<Animation>();
				if(cubeAnimation.GetClip("TimeBombTextReset") != null)
				{
					cubeAnimation.Play("TimeBombTextReset");
				}
			}
			
			if (objectTransform != null)
			{
				CubeAnim cubeAnim = (CubeAnim)objectTransform.gameObject.GetComponent("CubeAnim");
				if (cubeAnim != null)
				{
					
					cubeAnim.cubeType = cubeType;
					
				}
			}
		}
		((objectTransform.GetComponentInChildren<tk2dSprite>()) as Component).renderer.enabled = false;
		cube.SceneObject = objectTransform;
		cube.SceneObject.FindChild("Sprite").localPosition = new Vector3(0f,0f,-0.5f);
		cube.SceneObject.FindChild("Sprite").localEulerAngles = Vector3.zero;
		((tk2dSprite)((cube.SceneObject.FindChild("Sprite")as Component).GetComponent("tk2dSprite"))).color = new Color(255f,255f,255f,255f);
		cube.SceneObject.localScale = cubeScale;
		cube.SceneObject.localPosition = cube.PositionInScene;
		cube.cubeSprite.transform.localScale = Vector3.one;
		cubeList.Add(cube);
		
		return cube;
	}

	public GenericCube SpawnCubeForDropAtDropPoint(CubeType cubeType, Vector2 position, float yOffset)
	{
		// Here yOffset replaces the y coordinate instead of adding to it, so the cube starts at
		// that absolute local height whatever its row.
		Vector3 cubeScale = new Vector3(0.6f,0.6f,1f);
		GenericCube cube =new GenericCube();
		cube.Type = cubeType;
		cube.PositionInBoard = position;

		// the tile piece is off stage, set cube position here
		cube.PositionInScene = new Vector3(cube.PositionInScene.x, yOffset, cube.PositionInScene.z);

		Transform objectTransform = cubePool.Spawn(CubePrefabs[(int)cubeType],CubePrefabs[(int)cubeType].position,Quaternion.identity) ;
		cube.cubeSprite = objectTransform.gameObject.GetComponent<tk2dSprite>();
		if (cube.cubeSprite == null)
		{
			cube.cubeSprite = objectTransform.FindChild("Sprite").GetComponent<tk2dSprite>();
		}
		
		//determine if it's time bomb cube, if it was , we add it into bomb list
		if((int)cubeType>= (int)CubeType.AppleTimeBomb && (int)cubeType <= (int)CubeType.MangoTimeBomb){
			timeBombList.Add(cube, TimeBombCountDown);
			if(cube.cubeSprite.transform.FindChild("Text") != null)
			{
				tk2dTextMesh txt = cube.cubeSprite.transform.FindChild("Text").GetComponent<tk2dTextMesh>();
				txt.text = TimeBombCountDown.ToString();
				txt.Commit();
				
				Animation cubeAnimation = txt.gameObject.GetComponent<Animation>();
				if(cubeAnimation.GetClip("TimeBombTextReset") != null)
				{
					cubeAnimation.Play("TimeBombTextReset");
				}
			}
			
			if (objectTransform != null)
			{
				CubeAnim cubeAnim = (CubeAnim)objectTransform.gameObject.GetComponent("CubeAnim");
				if (cubeAnim != null)
				{
					
					cubeAnim.cubeType = cubeType;
					
				}
			}
		}
		((objectTransform.GetComponentInChildren<tk2dSprite>()) as Component).renderer.enabled = false;
		cube.SceneObject = objectTransform;
		cube.SceneObject.FindChild("Sprite").localPosition = new Vector3(0f,0f,-0.5f);
		cube.SceneObject.FindChild("Sprite").localEulerAngles = Vector3.zero;
		((tk2dSprite)((cube.SceneObject.FindChild("Sprite")as Component).GetComponent("tk2dSprite"))).color = new Color(255f,255f,255f,255f);
		cube.SceneObject.localScale = cubeScale;

		cube.SceneObject.localPosition = cube.PositionInScene;
	
		cube.cubeSprite.transform.localScale = Vector3.one;
		cubeList.Add(cube);
		
		return cube;
	}
	
	/// <summary>
	/// The config's TileLayer string picks the slot: a value of Mid stores the cube in
	/// LayerCubeData[(int)TileLayer.Mid]. A cube already on that layer is despawned first, so each
	/// layer holds one cube.
	/// </summary>
	public GenericBoardTileData SpawnCubeInTile(CubeType cubeType, GenericBoardTileData tile)
	{
		
		
		CubeConfig cubeConfig = cubeConfigList[cubeType];
		TileLayer layer = (TileLayer)System.Enum.Parse(typeof(TileLayer), cubeConfig.TileLayer );
		if(tile.LayerCubeData[(int)layer]!=null)
		{
			DeSpawnCube(tile.LayerCubeData[(int)layer]);
		}
		GenericCube cube = SpawnCube(cubeType, tile.PositionInBoard);
		tile.LayerCubeData[(int)layer] = cube;
		if (cube.SceneObject != null)
		{

			CubeAnim cubeAnim = (CubeAnim)cube.SceneObject.gameObject.GetComponent("CubeAnim");
			
			if (cubeAnim != null)
			{
				cubeAnim.cubeType = cubeType;
			}
			cube.SceneObject.FindChild("Sprite").localPosition = new Vector3(0f,0f,-0.5f);
			cube.SceneObject.FindChild("Sprite").localEulerAngles = Vector3.zero;
			((tk2dSprite)((cube.SceneObject.FindChild("Sprite")as Component).GetComponent("tk2dSprite"))).color = new Color(255f,255f,255f,255f);
		}

		return tile;
	}

	/// <summary>
	/// Unlike SpawnCubeInTile, a cube already on the layer is not despawned; the slot is simply
	/// overwritten with the new hidden cube.
	/// </summary>
	public GenericBoardTileData SpawnCubeInTileForPortal(CubeType cubeType, GenericBoardTileData tile, float yOffset)
	{
		Debug.Log (cubeType);
		CubeConfig cubeConfig = cubeConfigList[cubeType];
		GenericCube cube = SpawnCubeForPortal(cubeType, tile.PositionInBoard, yOffset)	;
		TileLayer layer = (TileLayer)System.Enum.Parse(typeof(TileLayer), cubeConfig.TileLayer );
		tile.LayerCubeData[(int)layer]= cube;

		CubeAnim cubeAnim = (CubeAnim)cube.SceneObject.gameObject.GetComponent("CubeAnim");

		if (cubeAnim != null)
		{
			cubeAnim.cubeType = cubeType;
		}
		cube.SceneObject.FindChild("Sprite").localPosition = new Vector3(0f,0f,-0.5f);
		cube.SceneObject.FindChild("Sprite").localEulerAngles = Vector3.zero;
		((tk2dSprite)((cube.SceneObject.FindChild("Sprite")as Component).GetComponent("tk2dSprite"))).color = new Color(255f,255f,255f,255f);

		return tile;
	}

	/// <summary>
	/// Cubes not in cubeList are ignored, so a second call for the same cube does nothing.
	/// Otherwise the Transition is reset, SWITCH_IN is set, the instance goes back to the pool and
	/// any time bomb counter is dropped.
	/// </summary>
	public void DeSpawnCube(GenericCube cube)
	{

		if (cubeList.Contains(cube))
		{
			cubeList.Remove(cube);

						Transition trans = (Transition) cube.SceneObject.gameObject.GetComponent ("Transition");
						trans.Reset ();
						trans.ClearAllNode ();
			
				SetAnimState(ANIM_STATE.SWITCH_IN, cube);
				cubePool.Despawn(cube.SceneObject);
			
			//determine if it's time bomb cube, if it was , we remove it into bomb list
			if(timeBombList.ContainsKey(cube))
			{
				timeBombList.Remove(cube);
			}
		}
	}
	
	/// <summary>
	/// Compares by enum name: any name containing colorbomb, in any case, matches everything;
	/// otherwise two types match when either name contains the other. AppleTimeBomb matches itself
	/// but not MangoTimeBomb.
	/// </summary>
	public static bool CheckBombSameType(CubeType cubeTypeA, CubeType cubeTypeB)
	{
		string cubeTypeAName = cubeTypeA.ToString();
		string cubeTypeBName = cubeTypeB.ToString();
		if (cubeTypeAName.ToLowerInvariant().Contains("colorbomb") || cubeTypeBName.ToLowerInvariant().Contains("colorbomb"))
		{
			return true;
		}
		
		if(cubeTypeAName.Contains(cubeTypeBName))
		{
			return true;
		}
		
		if(cubeTypeBName.Contains(cubeTypeAName))
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns the first member, in Enum.GetValues order (sorted by value), whose name is a
	/// substring of the given name. The given type always qualifies, so it is the fallback; a
	/// shorter contained name wins only when its value is lower.
	/// </summary>
	public static CubeType ChangeBombTypeToNormal(CubeType cubeType)
	{
		string cubeTypeName = cubeType.ToString();
		string enumNames;
		foreach(CubeType enumValue  in System.Enum.GetValues(typeof(CubeType)) )
		{
			enumNames = enumValue.ToString();
			if(cubeTypeName.Contains(enumNames))
			{
				return enumValue;
			}
		}

		return cubeType;
	}
	
	public static bool IsTimeBomb(CubeType cubeType)
	{
		// Same contiguous range test as the spawn methods; & on two bools gives the same result as
		// &&.
		return 	((int)cubeType >= (int)CubeType.AppleTimeBomb &  (int)cubeType <= (int)CubeType.MangoTimeBomb);
	}
	
	
	/// <summary>
	/// -1 marks a cube that is not a tracked time bomb.
	/// </summary>
	public int GetTimeBombCountDown(GenericCube cube)
	{
		if (timeBombList.ContainsKey(cube))
		{
			return timeBombList[cube];
		}
		return -1;
	}
	
	/// <summary>
	/// Does nothing for untracked cubes; the label changes only when a Text child exists.
	/// </summary>
	public void SetTimeBomb(GenericCube cube, int count)
	{
		if (timeBombList.ContainsKey(cube))
		{
			timeBombList[cube] = count;
			if(cube.cubeSprite.transform.FindChild("Text") != null)
			{
				tk2dTextMesh txt = cube.cubeSprite.transform.FindChild("Text").GetComponent<tk2dTextMesh>();
				timeBombList[cube] = count;
				txt.text = timeBombList[cube].ToString();
				txt.Commit();
			}
		}
	}
	
	/// <summary>
	/// Adds number to each counter, so -1 counts down one turn. Keys are copied because assigning
	/// through the indexer while enumerating the dictionary invalidates the enumerator. A counter
	/// moves only if its Text child exists. Example: 4 plus -1 gives 3, at TIMEBOMB_ALERT_COUNT, so
	/// BOMBSHAKE; 5 plus -1 gives 4, so IDLE.
	/// </summary>
	public void UpdateTimeBomb(int number)
	{
		List<GenericCube> timebombObjList = new List<GenericCube>(timeBombList.Keys);
		foreach(GenericCube objKey in timebombObjList)
		{
			
			if(objKey.cubeSprite.transform.FindChild("Text") != null)
			{
				tk2dTextMesh txt = objKey.cubeSprite.transform.FindChild("Text").GetComponent<tk2dTextMesh>();
				timeBombList[objKey] = timeBombList[objKey] + number;
				txt.text = timeBombList[objKey].ToString();
				txt.Commit();
				txt.animation.Play("TimeBombCountDown");
			}
			if(timeBombList[objKey] <= TIMEBOMB_ALERT_COUNT)
			{
				SetAnimState(ANIM_STATE.BOMBSHAKE, objKey);
			}else{
				SetAnimState(ANIM_STATE.IDLE, objKey);
			}
			
		}
	}
	
	/// <summary>
	/// Only a counter equal to zero ends the game here.
	/// </summary>
	public bool CheckBombGameEnd()
	{
		foreach(KeyValuePair<GenericCube, int> kvp in timeBombList)
		{
			if(kvp.Value == 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns false without a CubeAnim, when the state is already current, or when a time bomb at
	/// or below TIMEBOMB_ALERT_COUNT is asked for any state other than SWITCH_IN, SWITCH_OUT,
	/// TRANSFROM_CUBE_EXPLODE or BOMBSHAKE. Otherwise returns true, even when a despawning CubeAnim
	/// skips the change.
	/// </summary>
	public bool SetAnimState(ANIM_STATE animState, GenericCube cube)
	{
		CubeAnim cubeAnim;
		bool isAnimOp = true;

		cubeAnim = (CubeAnim)cube.SceneObject.gameObject.GetComponent("CubeAnim");
		if (cubeAnim == null)
		{
			return false;
		}
		//不處於正在開/關的狀態下,timebomb將維持其動畫狀態
		if ( ((int)cube.Type >= (int)CubeType.AppleTimeBomb & (int)cube.Type <= (int)CubeType.MangoTimeBomb) &
		    animState != ANIM_STATE.SWITCH_IN &
		    animState != ANIM_STATE.SWITCH_OUT &
		    animState != ANIM_STATE.TRANSFROM_CUBE_EXPLODE &
		    animState != ANIM_STATE.BOMBSHAKE &
		    timeBombList.ContainsKey(cube) &&
		    timeBombList[cube] <= TIMEBOMB_ALERT_COUNT)
		{
			return false;
		}
		
		cubeAnim.cubeType = cube.Type;
		if (cubeAnim.animState == animState)
		{
			return false;
		}
		
		if (!cubeAnim.despawning)
		{
			cubeAnim.SetAnimState(animState,isAnimOp);
			if (animState == ANIM_STATE.ACTIVE_DRAW)
			{
				isAnimOp = false;
			}
		}
		
		return true;
		
	}
	
	public void SetAllAnimState(ANIM_STATE animState)
	{
		foreach(GenericCube cube in cubeList)
		{
			SetAnimState(animState, cube);
		}
	}
	
	//因為crasher clam放在規則中不好判斷outside->inside 所以內外判定要交由美術提供的symbols來解惑
	public void AddCrasherClam(string symbol, GenericBoardTileData tile)
	{
		// The part after the first '-' is read per character: index 0 is up (0,-1), 1 right (1,0),
		// 2 down (0,1), 3 left (-1,0). A '1' adds that neighbour; any other character hides that
		// side's two sprites. "A-1010" on (4,4) yields (4,3) and (4,5), hiding right and left. No
		// '-' throws; characters past the fourth are ignored.
		List<string> symbolList = symbol.Split('-').ToList();
		List<Vector2> clamList = new List<Vector2>();

		char[] clamShows = symbolList[1].ToCharArray();

		// Needs a cube on the Mid layer; its sprite holds the up, right, down and left children.
		Transform clamSprite = tile.LayerCubeData[(int)TileLayer.Mid].cubeSprite.transform;

		for(int i=0;i<clamShows.Length;i++)
		{
			if(clamShows[i] == '1')
			{
				switch(i)
				{
				case 0:
					clamList.Add(tile.PositionInBoard + new Vector2(0,-1));
					break;
				case 1:
					clamList.Add(tile.PositionInBoard + new Vector2(1,0));
					break;
				case 2:
					clamList.Add(tile.PositionInBoard + new Vector2(0,1));
					break;
				case 3:
					clamList.Add(tile.PositionInBoard + new Vector2(-1,0));
					break;
				default:
					break;

				}
			}else{
				switch(i)
				{
				case 0:
					Debug.Log("up");
					clamSprite.FindChild("up").FindChild("Anim").FindChild("Sprite").renderer.enabled = false;
					clamSprite.FindChild("up").FindChild("Anim2").FindChild("Sprite2").renderer.enabled = false;
					break;
				case 1:
					Debug.Log("right");
					clamSprite.FindChild("right").FindChild("Anim").FindChild("Sprite").renderer.enabled = false;
					clamSprite.FindChild("right").FindChild("Anim2").FindChild("Sprite2").renderer.enabled = false;
					break;
				case 2:
					Debug.Log("down");
					clamSprite.FindChild("down").FindChild("Anim").FindChild("Sprite").renderer.enabled = false;
					clamSprite.FindChild("down").FindChild("Anim2").FindChild("Sprite2").renderer.enabled = false;
					break;
				case 3:
					Debug.Log("left");
					clamSprite.FindChild("left").FindChild("Anim").FindChild("Sprite").renderer.enabled = false;
					clamSprite.FindChild("left").FindChild("Anim2").FindChild("Sprite2").renderer.enabled = false;
					break;
				default:
					break;
					
				}
			}
		}


		// Adding the same Mid cube twice makes Dictionary.Add throw.
		crusherClamList.Add(tile.LayerCubeData[(int)TileLayer.Mid],clamList );
	}

	/// <summary>
	/// Unknown cubes get a fresh empty list, so callers can iterate the result without a null
	/// check.
	/// </summary>
	public List<Vector2> GetCrasherClam(GenericCube cube)
	{
		if(crusherClamList.ContainsKey(cube))
		{
			return crusherClamList[cube];
		}
		return new List<Vector2>();
	}

	#endregion
}
