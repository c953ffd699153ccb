/*
 * Scripts a booster demo on a five-by-three grid of named cubes under the parent's CubeGrp,
 * driving everything through Animation clips, Invoke chains and coroutines started by name. Start
 * finds the booster button and the fade screen, then Reset rebuilds the grid: objects in GenCubes,
 * Ices and Blockers are destroyed and each named cube returns to its grid slot. The sequences move
 * cubes by local position, while GetCube still finds them by name, so after a switch or a shuffle
 * a cube's name no longer matches its slot until Reset runs. secondTap selects whether targeting
 * aims at ice (first pass) or at blockers (second pass).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class YouGotBoosterFingerController : MonoBehaviour {

	/// <summary>
	/// Found in Start at the sibling path BoosterPlank/Booster. The button methods reach its Anim
	/// child through it, and the slash sequence climbs two parents from it to reach the same
	/// CubeGrp the other methods reach from transform.parent.
	/// </summary>
	private Transform BoosterNode;
	private Transform BlackScreen;
	/// <summary>
	/// Objects this script instantiates, falling cubes from GenCube and portals from CreatePortal,
	/// are kept here so Reset can destroy them. SwitchSeq1 reads entries 0 and 1 as the two
	/// portals.
	/// </summary>
	private List <Transform> GenCubes = new List <Transform> ();
	private List <Transform > Cubes = new List <Transform> ();
	/// <summary>
	/// Crosshairs are sorted by the animation type GenCrossHair was given. Both lists are emptied
	/// by Reset and at the end of BreakIce and BreakBlocker.
	/// </summary>
	private List <Transform > Ices = new List <Transform> ();
	private List <Transform > Blockers = new List <Transform> ();

	public Transform GenCubePrefab;
	public Transform Portal;
	public Transform CrossHair;

	/// <summary>
	/// False for the first targeting pass (ice). BreakIce sets it true, so the next InitCrossHair
	/// and KillCrossHair work on blockers only; Reset clears it.
	/// </summary>
	private bool secondTap = false;

	// Use this for initialization
	void Start () {
		// BoosterNode must be found before Reset runs, because Reset's BoosterButtonReset
		// dereferences it.
		BoosterNode = transform.parent.FindChild ("BoosterPlank").FindChild ("Booster").transform;
		BlackScreen = transform.parent.FindChild ("Screen").transform;
		Reset ();

	}

	private void Reset() {
		secondTap = false;
		BoosterButtonReset ();

		if (GenCubes.Count > 0) {
			foreach (Transform cube in GenCubes) {
				Destroy (cube.gameObject);
			}
			GenCubes.Clear ();
		}

		if (Ices.Count > 0) {
			foreach (Transform cube in Ices) {
				Destroy (cube.gameObject);
			}
			Ices.Clear ();
		}

		if (Blockers.Count > 0) {
			foreach (Transform cube in Blockers) {
				Destroy (cube.gameObject);
			}
			Blockers.Clear ();
		}

		Transform tempCubeGrp = transform.parent.FindChild ("CubeGrp");

		// Restores all fifteen named cubes, Cube00 to Cube42, to the slot GetPos would give; for
		// example, i=3 and j=1 gives (90, 0, 0). This undoes the moves made by SwitchSeq1 and
		// ShuffleSeq and the zero scale left by BreakBlocker.
		for (int i = 0; i <= 4; i++) {		
			for (int j = 0; j <= 2; j++) {
				Transform tempCube = tempCubeGrp.FindChild ("Cube" + i.ToString () + string.Empty + j.ToString ()).transform;
				tempCube.localPosition = new Vector3 (-180 + 90 * i, -90 + 90 * j, 0.0f);
				tempCube.localScale = Vector3.one;
				Transform tempCubeAnim = tempCube.FindChild ("Anim");
				Animation tempAnim = tempCubeAnim.GetComponent <Animation> ();

				// Stopping the clip does not put the Anim child back, so the next lines explicitly
				// return it to the origin and to unit scale.
				if (tempAnim != null) {
					tempAnim.Stop ();
				}

				tempCubeAnim.transform.localPosition = Vector3.zero;
				tempCubeAnim.transform.localScale = Vector3.one;
				// Shows the sprite again after SlashSeq1 hid it on Cube31.
				tempCubeAnim.FindChild ("Sprite").gameObject.renderer.enabled = true;
			}
		}

		// IceGrp is optional here. When it is present, its sprites get back the unit scale that
		// BreakIce set to zero.
		if (transform.parent.FindChild ("IceGrp") != null) {
			tk2dSprite[] iceGrp = transform.parent.FindChild ("IceGrp").GetComponentsInChildren <tk2dSprite> ();
			foreach (tk2dSprite ice in iceGrp) {
				ice.transform.localScale = Vector3.one;
			}
		}

	}
	

	private void StopPresentation() {
		BlackScreen.GetComponent <Animation> ().Play ("ScreenFadeIn");

	}

	private void StartPresentation() {
		BlackScreen.GetComponent <Animation> ().Play ("ScreenFadeOut");
	}

	private void BoosterButtonDown() {
		BoosterNode.FindChild ("Anim").GetComponent <Animation> ().Play ("button_down");
		BoosterNode.FindChild ("Anim").FindChild ("Bg").GetComponent <Animation> ().Play ("buttoncolor_down");

	}


	/// <summary>
	/// Besides playing the up clips, turns on the Sparkle and Border renderers that
	/// BoosterButtonReset turns off.
	/// </summary>
	private void BoosterButtonUp() {
		BoosterNode.FindChild ("Anim").GetComponent <Animation> ().Play ("button_up");
		BoosterNode.FindChild ("Anim").FindChild ("Bg").GetComponent <Animation> ().Play ("buttoncolor_up");

		BoosterNode.FindChild ("Anim").FindChild ("Sparkle").gameObject.renderer.enabled = true;
		BoosterNode.FindChild ("Anim").FindChild ("Border").gameObject.renderer.enabled = true;

	}

	/// <summary>
	/// Idle state used by Reset: the highlight renderers are off and the background colour clip is
	/// set to up, without replaying the button_up motion.
	/// </summary>
	private void BoosterButtonReset() {
		BoosterNode.FindChild ("Anim").FindChild ("Sparkle").gameObject.renderer.enabled = false;
		BoosterNode.FindChild ("Anim").FindChild ("Border").gameObject.renderer.enabled = false;
		BoosterNode.FindChild ("Anim").FindChild ("Bg").GetComponent <Animation> ().Play ("buttoncolor_up");
	}
	

	private void SwitchSprite (string sprite) {
		tk2dAnimatedSprite tempTk2dAnim = gameObject.GetComponent <tk2dAnimatedSprite> ();
		tempTk2dAnim.Play (sprite);
	}


	/// <summary>
	/// Spawns an extra cube under CubeGrp in column roll, one row above the grid: y is 180, one
	/// 90-unit step above the top row at 90. For example, roll 3 gives x = 90. str picks the tk2d
	/// sprite name, and the cube goes into GenCubes for Reset to remove.
	/// </summary>
	private void GenCube(int roll, string str = "applecube"){
		Transform tempCube = Instantiate (GenCubePrefab, Vector3.zero, Quaternion.identity) as Transform;
		tempCube.parent = transform.parent.FindChild ("CubeGrp").transform;
		tempCube.localScale = Vector3.one;
		tempCube.localPosition = new Vector3 (-180 + roll * 90, 180.0f, 0);
		int rand = Random.Range (0, 5);
		tempCube.FindChild ("Anim").FindChild ("Sprite").GetComponent <tk2dSprite> ().SetSprite (str);
		tempCube.FindChild ("Anim").GetComponent <Animation> ().Play ("FallingCubeAnim");
		GenCubes.Add (tempCube);

	}

	/// <summary>
	/// Looks up a grid cube by its name, not by where it is now: GetCube(3, 1) finds Cube31
	/// wherever it has been moved.
	/// </summary>
	private Transform GetCube(int x, int y) {
		return transform.parent.FindChild("CubeGrp").FindChild("Cube" + x.ToString() + string.Empty + y.ToString()).transform;
	}

	/// <summary>
	/// A three-step Invoke chain. Cube31 morphs with TransformCubeToBomb_Cube; 1 s later SlashSeq1
	/// hides it and plays the effects; 0.5 s after that SlashSeq2 drops the cube above it and
	/// spawns a new one at column 3. The strings passed to Invoke must match the method names.
	/// </summary>
	private void PlayCubeSlashSequence() {

		Transform anim = BoosterNode.parent.parent.FindChild ("CubeGrp").FindChild ("Cube31").FindChild ("Anim").transform;
		anim.GetComponent <Animation> ().Play ("TransformCubeToBomb_Cube");

		Invoke ("SlashSeq1", 1.0f);

	}


	private void SlashSeq1() {
		Transform anim = BoosterNode.parent.parent.FindChild ("CubeGrp").FindChild ("Cube31").FindChild ("Anim").transform;
		anim.FindChild ("Sprite").gameObject.renderer.enabled = false;
		SFXManager.inst.PlaySliceFx (null, anim.transform);
		// The fruit effect is placed 35 world units above the cube, scaled by Main.APP_SCALE, and
		// 0.1 lower on z.
		SFXManager.inst.PlayFruitFX (5, anim.transform.position.x, anim.transform.position.y + 35.0f * Main.APP_SCALE, true, true, true, anim.transform.position.z - 0.1f);

		Invoke ("SlashSeq2", 0.5f);
	}


	private void SlashSeq2() {
		//spawn gen cubes
		Transform tempG2 = BoosterNode.parent.parent.FindChild ("CubeGrp").FindChild ("Cube32").FindChild ("Anim");
		tempG2.GetComponent <Animation> ().Play ("FallingCubeAnim");
		GenCube (3, "peachcube");

	}

	/// <summary>
	/// Takes two calls. The first, with GenCubes empty, opens a portal over Cube10; the second
	/// opens one over Cube21 and starts the swap. The branch depends only on whether GenCubes is
	/// empty, so a spawned cube left there by another sequence sends the first call to the swap
	/// branch.
	/// </summary>
	private void PlayCubeSwitchSequence() {
		if (GenCubes.Count == 0) {
			CreatePortal (GetCube (1, 0));
		} else {
			CreatePortal (GetCube (2, 1));
			StartCoroutine ("SwitchSeq1");
		}
	}

	/// <summary>
	/// The portal's Anim child starts at zero x and y scale so the SwitchPortalOut clip can grow
	/// it. The portal sits 25 world units (times Main.APP_SCALE) above the cube and 0.1 higher on
	/// z. The second portal, made when GenCubes already has an entry, also plays the circle-out
	/// sprite clip.
	/// </summary>
	private void CreatePortal(Transform cube) {

		Transform portal = Instantiate (Portal, Vector3.zero, Quaternion.identity) as Transform;
		portal.FindChild ("Anim").transform.localScale = new Vector3 (0.0f, 0.0f, 1.0f);
		portal.parent = cube.parent;
		portal.localScale = Vector3.one * 1.2f;
		portal.position = new Vector3 (cube.position.x, cube.position.y + 25.0f * Main.APP_SCALE, cube.position.z + 0.1f);
		portal.FindChild ("Anim").GetComponent <Animation> ().Play ("SwitchPortalOut");

		if (GenCubes.Count > 0) {
			portal.FindChild ("Anim").FindChild ("Sprite").GetComponent <tk2dAnimatedSprite> ().Play ("circle-out");
		}

		GenCubes.Add (portal);
	}


	/// <summary>
	/// Swaps Cube10 and Cube21. After 1 s both play SwitchCubeIn; at 1.5 s their local positions
	/// are exchanged, where (0,0) is GetPos(2,1) and (-90,-90) is GetPos(1,0), and SwitchCubeOut
	/// plays; at 2 s both portals close. GenCubes[0] and [1] must be the portals made by the two
	/// PlayCubeSwitchSequence calls.
	/// </summary>
	private IEnumerator SwitchSeq1() {

		Transform cube1 = GetCube (1, 0);
		Transform cube2 = GetCube (2, 1);

		yield return new WaitForSeconds (1.0f);

		cube1.FindChild ("Anim").GetComponent <Animation> ().Play ("SwitchCubeIn");
		cube2.FindChild ("Anim").GetComponent <Animation> ().Play ("SwitchCubeIn");

		yield return new WaitForSeconds (0.5f);

		cube1.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
		cube2.localPosition = new Vector3 (-90.0f, -90.0f, 0.0f);

		cube1.FindChild ("Anim").GetComponent <Animation> ().Play ("SwitchCubeOut");
		cube2.FindChild ("Anim").GetComponent <Animation> ().Play ("SwitchCubeOut");

		yield return new WaitForSeconds (0.5f);

		GenCubes[0].FindChild ("Anim").GetComponent <Animation> ().Play ("SwitchPortalIn");
		GenCubes[1].FindChild ("Anim").GetComponent <Animation> ().Play ("SwitchPortalIn");

	}


	private void PlayBoardShuffleSequence() {
		//shuffle
		StartCoroutine ("ShuffleSeq");
	}

	/// <summary>
	/// Cubes animate out in rings by Manhattan distance from the centre cube, Cube21, 0.1 s apart.
	/// The rings hold 1, 4, 6 and 4 cubes, covering all fifteen.
	/// </summary>
	private IEnumerator ShuffleSeq() {

		//round1
		GetCube(2, 1).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeIn");

		yield return new WaitForSeconds (0.1f);

		GetCube(2, 0).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeIn");
		GetCube(1, 1).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeIn");
		GetCube(3, 1).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeIn");
		GetCube(2, 2).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeIn");

		yield return new WaitForSeconds (0.1f);

		GetCube(1, 0).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeIn");
		GetCube(3, 0).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeIn");
		GetCube(0, 1).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeIn");
		GetCube(4, 1).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeIn");
		GetCube(1, 2).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeIn");
		GetCube(3, 2).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeIn");
		yield return new WaitForSeconds (0.1f);

		GetCube(0, 0).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeIn");
		GetCube(4, 0).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeIn");
		GetCube(0, 2).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeIn");
		GetCube(4, 2).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeIn");

		yield return new WaitForSeconds (0.8f);

		// The fifteen target slots are all distinct, so this is a permutation of the grid. For
		// example, Cube32 moves to GetPos(2,1), the centre, which is why it reappears first.
		GetCube(0, 0).localPosition = GetPos(1 ,2);
		GetCube(1, 0).localPosition = GetPos(2 ,2);
		GetCube(2, 0).localPosition = GetPos(3 ,2);
		GetCube(3, 0).localPosition = GetPos(4 ,2);
		GetCube(4, 0).localPosition = GetPos(0 ,2);
		GetCube(0, 1).localPosition = GetPos(0 ,0);
		GetCube(1, 1).localPosition = GetPos(1 ,0);
		GetCube(2, 1).localPosition = GetPos(2 ,0);

		GetCube(3, 1).localPosition = GetPos(4 ,0);
		GetCube(4, 1).localPosition = GetPos(3 ,0);
		GetCube(0, 2).localPosition = GetPos(0 ,1);
		GetCube(1, 2).localPosition = GetPos(1 ,1);
		GetCube(2, 2).localPosition = GetPos(3 ,1);
		GetCube(3, 2).localPosition = GetPos(2 ,1);
		GetCube(4, 2).localPosition = GetPos(4 ,1);


		// The cubes reappear in the same rings, now measured from each cube's new slot. Cube21,
		// Cube12, Cube22 and Cube10 land at (2,0), (1,1), (3,1) and (2,2), all one step from the
		// centre.
		GetCube(3, 2).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeOut");

		yield return new WaitForSeconds (0.1f);
		GetCube(2, 1).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeOut");
		GetCube(1, 2).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeOut");
		GetCube(2, 2).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeOut");
		GetCube(1, 0).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeOut");
	

		yield return new WaitForSeconds (0.1f);
		GetCube(1, 1).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeOut");
		GetCube(4, 1).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeOut");
		GetCube(0, 2).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeOut");
		GetCube(4, 2).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeOut");
		GetCube(0, 0).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeOut");
		GetCube(2, 0).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeOut");

		yield return new WaitForSeconds (0.1f);
		GetCube(0, 1).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeOut");
		GetCube(3, 1).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeOut");
		GetCube(4, 0).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeOut");
		GetCube(3, 0).FindChild("Anim").GetComponent <Animation> ().Play ("ShuffleCubeOut");

	}


	/// <summary>
	/// Converts the grid pos into local position
	/// </summary>
	/// <returns>The position.</returns>
	private Vector3 GetPos(int x, int y) {
		// Columns step 90 from -180 and rows step 90 from -90, so x from 0 to 4 spans -180 to 180
		// and y from 0 to 2 spans -90 to 90. For example, GetPos(4, 2) = (180, 90, 0).
		return new Vector3 (-180.0f + 90.0f * x, -90.0f + 90.0f * y, 0.0f);
	}

	/// <summary>
	/// This method and KillCrossHair both branch on secondTap, and only BreakIce sets it. So the
	/// targets shown and the targets fired always belong to the same pass.
	/// </summary>
	private void InitCrossHair() {
		if (!secondTap) {
			StartCoroutine ("CreateCrossHair1");
		} else {
			StartCoroutine ("CreateCrossHair2");
		}
	}

	/// <summary>
	/// First pass: ice crosshairs play the firing clips, blocker crosshairs play AimingNoTrigger on
	/// both parts, and then BreakIce runs. Second pass: only blocker crosshairs from
	/// CreateCrossHair2 exist, and all of them fire before BreakBlocker.
	/// </summary>
	private void KillCrossHair() {
		if (!secondTap) {
			foreach (Transform tempCH in Ices) {
				tempCH.FindChild ("TargetMain").GetComponent <Animation> ().Play ("AimingTrigger");
				tempCH.FindChild ("TargetMain").FindChild ("TargetStroke").GetComponent <Animation> ().Play ("AimingStrokeTrigger");
			}
			foreach (Transform tempCH in Blockers) {
				tempCH.FindChild ("TargetMain").GetComponent <Animation> ().Play ("AimingNoTrigger");
				tempCH.FindChild ("TargetMain").FindChild ("TargetStroke").GetComponent <Animation> ().Play ("AimingNoTrigger");
			}

			StartCoroutine ("BreakIce");

		} else {
			foreach (Transform tempCH in Blockers) {
				tempCH.FindChild ("TargetMain").GetComponent <Animation> ().Play ("AimingTrigger");
				tempCH.FindChild ("TargetMain").FindChild ("TargetStroke").GetComponent <Animation> ().Play ("AimingStrokeTrigger");
			}

			StartCoroutine ("BreakBlocker");
		}
	}

	/// <summary>
	/// Places ten crosshairs 0.05 s apart. Six are ice targets on Cube01, Cube41, Cube21, Cube11,
	/// Cube31 and Cube20; four are blocker targets on the row-0 cubes Cube30, Cube10, Cube40 and
	/// Cube00.
	/// </summary>
	private IEnumerator CreateCrossHair1() {

		GenCrossHair (GetCube (0, 1), "Aiming_Ice");
		yield return new WaitForSeconds (0.05f);
		GenCrossHair (GetCube (3, 0), "Aiming_Blocker");
		yield return new WaitForSeconds (0.05f);
		GenCrossHair (GetCube (4, 1), "Aiming_Ice");
		yield return new WaitForSeconds (0.05f);
		GenCrossHair (GetCube (1, 0), "Aiming_Blocker");
		yield return new WaitForSeconds (0.05f);
		GenCrossHair (GetCube (4, 0), "Aiming_Blocker");
		yield return new WaitForSeconds (0.05f);
		GenCrossHair (GetCube (2, 1), "Aiming_Ice");
		yield return new WaitForSeconds (0.05f);
		GenCrossHair (GetCube (1, 1), "Aiming_Ice");
		yield return new WaitForSeconds (0.05f);
		GenCrossHair (GetCube (3, 1), "Aiming_Ice");
		yield return new WaitForSeconds (0.05f);
		GenCrossHair (GetCube (0, 0), "Aiming_Blocker");
		yield return new WaitForSeconds (0.05f);
		GenCrossHair (GetCube (2, 0), "Aiming_Ice");
		yield return new WaitForSeconds (0.05f);

	}

	/// <summary>
	/// Second pass: only the four blocker targets, on the same row-0 cubes as in the first pass.
	/// </summary>
	private IEnumerator CreateCrossHair2() {

		GenCrossHair (GetCube (3, 0), "Aiming_Blocker");
		yield return new WaitForSeconds (0.05f);
		GenCrossHair (GetCube (1, 0), "Aiming_Blocker");
		yield return new WaitForSeconds (0.05f);
		GenCrossHair (GetCube (4, 0), "Aiming_Blocker");
		yield return new WaitForSeconds (0.05f);
		GenCrossHair (GetCube (0, 0), "Aiming_Blocker");
		yield return new WaitForSeconds (0.05f);

	}
	
	/// <summary>
	/// secondTap flips at once, before the 0.4 s wait, so an InitCrossHair call during the break
	/// already uses the blocker set. After the wait, every IceGrp sprite is scaled to zero and
	/// ice-break effects play 0.01 s apart at the six ice-target cubes. Then every crosshair,
	/// blockers included, is destroyed.
	/// </summary>
	private IEnumerator BreakIce() {
		secondTap = true;
		
		yield return new WaitForSeconds (0.4f);
		
		tk2dSprite[] iceGrp = transform.parent.FindChild ("IceGrp").GetComponentsInChildren <tk2dSprite> ();
		foreach (tk2dSprite ice in iceGrp) {
			ice.transform.localScale = Vector3.zero;
		}
		SFXManager.inst.PlayIceBreak (ICE_FX_TYPE.ICE_CAGE, 0.0f, 0.0f, GetCube(0, 1));
		
		
		yield return new WaitForSeconds (0.01f);
		SFXManager.inst.PlayIceBreak (ICE_FX_TYPE.ICE_CAGE, 0.0f, 0.0f, GetCube(2, 0));
		
		yield return new WaitForSeconds (0.01f);
		SFXManager.inst.PlayIceBreak (ICE_FX_TYPE.ICE_CAGE, 0.0f, 0.0f, GetCube(2, 1));
		
		yield return new WaitForSeconds (0.01f);
		SFXManager.inst.PlayIceBreak (ICE_FX_TYPE.ICE_CAGE, 0.0f, 0.0f, GetCube(1, 1));
		
		yield return new WaitForSeconds (0.01f);
		SFXManager.inst.PlayIceBreak (ICE_FX_TYPE.ICE_CAGE, 0.0f, 0.0f, GetCube(4, 1));
		
		yield return new WaitForSeconds (0.01f);
		SFXManager.inst.PlayIceBreak (ICE_FX_TYPE.ICE_CAGE, 0.0f, 0.0f, GetCube(3, 1));
		
		yield return new WaitForSeconds (0.01f);
		
		if (Ices.Count > 0) {
			foreach (Transform cube in Ices) {
				Destroy (cube.gameObject);
			}
			Ices.Clear ();

		}
		
		if (Blockers.Count > 0) {
			foreach (Transform cube in Blockers) {
				Destroy (cube.gameObject);
			}
			Blockers.Clear ();
		}
		
	}

	/// <summary>
	/// Hides the four row-0 blocker cubes by setting their scale to zero, with a BOOM effect on
	/// each. After 0.3 s more, it drops rows 1 and 2 in columns 1, 0, 3 and 4 and spawns a new cube
	/// above each of those columns; column 2 had no blocker and is left alone. The zero scales stay
	/// until Reset.
	/// </summary>
	private IEnumerator BreakBlocker() {

		yield return new WaitForSeconds (0.4f);

		GetCube (1, 0).localScale = Vector3.zero;
		SFXManager.inst.PlaySpriteFX (SPRITE_FX_TYPE.BOOM, 0.0f, 0.0f, null, GetCube (1, 0), 1.0f);
		
		yield return new WaitForSeconds (0.01f);
		GetCube (0, 0).localScale = Vector3.zero;
		SFXManager.inst.PlaySpriteFX (SPRITE_FX_TYPE.BOOM, 0.0f, 0.0f, null, GetCube (0, 0), 1.0f);
		
		yield return new WaitForSeconds (0.01f);
		GetCube (3, 0).localScale = Vector3.zero;
		SFXManager.inst.PlaySpriteFX (SPRITE_FX_TYPE.BOOM, 0.0f, 0.0f, null, GetCube (3, 0), 1.0f);
		
		yield return new WaitForSeconds (0.01f);
		GetCube (4, 0).localScale = Vector3.zero;
		SFXManager.inst.PlaySpriteFX (SPRITE_FX_TYPE.BOOM, 0.0f, 0.0f, null, GetCube (4, 0), 1.0f);
		
		yield return new WaitForSeconds (0.01f);
		
		yield return new WaitForSeconds (0.3f);
		GetCube (1, 1).FindChild ("Anim").GetComponent <Animation> ().Play ("FallingCubeAnim");
		GetCube (1, 2).FindChild ("Anim").GetComponent <Animation> ().Play ("FallingCubeAnim");
		GenCube (1, "applecube");
		
		yield return new WaitForSeconds (0.01f);
		GetCube (0, 1).FindChild ("Anim").GetComponent <Animation> ().Play ("FallingCubeAnim");
		GetCube (0, 2).FindChild ("Anim").GetComponent <Animation> ().Play ("FallingCubeAnim");
		GenCube (0, "strawberrycube");
		
		yield return new WaitForSeconds (0.01f);
		GetCube (3, 1).FindChild ("Anim").GetComponent <Animation> ().Play ("FallingCubeAnim");
		GetCube (3, 2).FindChild ("Anim").GetComponent <Animation> ().Play ("FallingCubeAnim");
		GenCube (3, "coconutcube");
		
		yield return new WaitForSeconds (0.01f);
		GetCube (4, 1).FindChild ("Anim").GetComponent <Animation> ().Play ("FallingCubeAnim");
		GetCube (4, 2).FindChild ("Anim").GetComponent <Animation> ().Play ("FallingCubeAnim");
		GenCube (4, "bananacube");
		
		yield return new WaitForSeconds (0.01f);
		
		if (Ices.Count > 0) {
			foreach (Transform cube in Ices) {
				Destroy (cube.gameObject);
			}
			Ices.Clear ();

		}
		
		if (Blockers.Count > 0) {
			foreach (Transform cube in Blockers) {
				Destroy (cube.gameObject);
			}
			Blockers.Clear ();
		}

	}

	/// <summary>
	/// The crosshair becomes a sibling of the cube, not its child, so zeroing the cube's scale
	/// leaves it visible. It uses the cube's local coordinates and sits 45 units above the cube,
	/// 0.1 lower on z, at scale 0.9. Only the exact strings Aiming_Ice and Aiming_Blocker put it in
	/// a list; a crosshair of any other type is in neither list, so Reset does not remove it.
	/// </summary>
	private void GenCrossHair (Transform cube, string type) {

		Transform tempCrossHair = Instantiate (CrossHair, Vector3.zero, Quaternion.identity) as Transform;
		tempCrossHair.parent = cube.parent;
		tempCrossHair.FindChild ("TargetMain").GetComponent <Animation> ().Play (type);
		tempCrossHair.FindChild ("TargetMain").FindChild ("TargetStroke").GetComponent <Animation> ().Play ("AimingStroke");
		tempCrossHair.localPosition = new Vector3 (cube.localPosition.x, cube.localPosition.y + 45.0f, cube.localPosition.z - 0.1f);
		tempCrossHair.localScale = Vector3.one * 0.9f;

		if (type == "Aiming_Ice") {
			Ices.Add (tempCrossHair);
		}

		if (type == "Aiming_Blocker") {
			Blockers.Add (tempCrossHair);
		}
	}

}
