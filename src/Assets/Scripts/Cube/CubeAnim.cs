/*
 * Drives a board cube's sprite animation as a small state machine. SetAnimState is the entry
 * point: it filters requests, records the new state and has RandomAnim start the matching clip.
 * Update then runs per-state behaviour each frame, such as facing the pointer, holding the wiggle
 * still, returning from a bounce or rolling idle animations. Despawn resets the state and returns
 * the object to its SpawnPool, first waiting for its sounds to finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CubeAnim : MonoBehaviour {
	private const float MAX_ANIM_TIME = 5f;
	private const float MIN_ANIM_TIME = 0.1f;
	/// <summary>
	/// Chance, out of a 0–100 integer roll, that an expired idle timer actually plays an animation.
	/// </summary>
	private const float ANIM_PLAY_PERCENT = 25f;
	
	GameObject character;
	AudioSource[] audioSource;
	float nextAnimTime = 0f;
	ANIM_STATE _animState = ANIM_STATE.IDLE;
	ANIM_STATE _pendingState = ANIM_STATE.IDLE;
	float flipTimer = 0;

    public SpawnPool pool;
	public SpawnPool fxPool;
	public Transform fxPrefab;
	public bool despawning = false;
	public CubeType cubeType;
	
	private void Awake () {
		character = gameObject.transform.FindChild("Sprite").gameObject; 
		character.animation.Stop();
		audioSource = gameObject.GetComponents<AudioSource>();
	}
	
	private void Start () {
		_pendingState = _animState = ANIM_STATE.IDLE;                
		nextAnimTime = UnityEngine.Random.Range(MIN_ANIM_TIME, MAX_ANIM_TIME);
	}
	bool _playWiggle;
	
	private void Update () {
	    switch (_animState) {
	        case ANIM_STATE.SPAWN:
	        default:
                    break;

	        case ANIM_STATE.ACTIVE_DRAW:
	        case ANIM_STATE.WIGGLE_MORE:
                    // A range test on the CubeType enum order: types from AppleHBomb through
                    // ColorBomb never turn to follow the pointer.
                    if (cubeType < CubeType.AppleHBomb || cubeType > CubeType.ColorBomb) {
                        float difX = Input.mousePosition.x - transform.position.x;
                        // The sign of localScale.x is the facing. A 30-unit threshold on each side
                        // leaves a 60-unit dead zone, so the cube does not flip back and forth
                        // near the pointer.
                        if (difX > 30f) {
                            if (transform.localScale.x < 0f) {
                                FlipX();
                            }
                        } else if (difX < -30f) {
                            if (transform.localScale.x > 0f) {
                                FlipX();
                            }
                        }
                    }
	            break;

	        case ANIM_STATE.ACTIVE_NODRAW:
	            // Pins the wiggle clip to its first frame every frame while the cube is active but
	            // not drawn through.
	            if (character.animation.GetClip("wiggling")) {
	                character.animation["wiggling"].time = 0;
	            }
	            break;

	        case ANIM_STATE.BOUNCE:
	            if (!character.animation.isPlaying) {
	                SetAnimState(ANIM_STATE.IDLE, false);
	            }
	            break;

	        // chill state

            case ANIM_STATE.IDLE:
                        nextAnimTime -= Time.deltaTime;
                        if (nextAnimTime <= 0f) {
                            nextAnimTime = UnityEngine.Random.Range(MIN_ANIM_TIME, MAX_ANIM_TIME);
                            // Random.Range(0, 101) on ints yields 0 to 100, so 26 of 101 outcomes
                            // pass, about 25.7%. Ordinary cubes then pick leftright or wiggling
                            // with equal odds, while bomb types always wiggle.
                            if (UnityEngine.Random.Range(0, 101) <= ANIM_PLAY_PERCENT) {
                                character.animation.wrapMode = WrapMode.Once;
                                if (UnityEngine.Random.Range(0, 2) == 0) {
                                    if (cubeType < CubeType.AppleHBomb || cubeType > CubeType.ColorBomb) {
                                        if (character.animation.GetClip("leftright")) {
                                            character.animation.Play("leftright");
                                        }
                                    } else if (character.animation.GetClip("wiggling")) {
                                        character.animation.Play("wiggling");
                                    }
                                } else if (character.animation.GetClip("wiggling")) {
                                    character.animation.Play("wiggling");
                                }
                            }
                        }
                        break;
	    }
	}
	
	void OnSpawned () {
		transform.localScale = Vector3.one;
		// Each spawn restores unit scale, faces a random direction and starts wiggling at a random
		// point in the clip, so neighbouring cubes are out of phase.
		if (UnityEngine.Random.Range(0, 2) > 0) {
			FlipX();
		}
		despawning = false;
		if (character.animation.GetClip("wiggling")) {
			character.animation.Play("wiggling");
			character.animation["wiggling"].time = UnityEngine.Random.Range(0f, character.animation["wiggling"].length);
		}
	}
	public void Despawn () {
		Reset();
		// Needs at least two AudioSource components. If either is still playing, the return to the
		// pool waits for the sound, and despawning blocks state changes in the meantime.
		if ((audioSource[0].isPlaying==true)||(audioSource[1].isPlaying==true)) {
			despawning = true;
			StartCoroutine(DespawnWhenReady());
		}
		else {
			pool.Despawn(gameObject.transform);
		}
	}
	
	IEnumerator DespawnWhenReady () {
		// Moves the cube to z = 1000 while it waits, then checks once per frame until both sources
		// are silent.
		transform.position = new Vector3(transform.position.x, transform.position.y, 1000);
		while ((audioSource[0].isPlaying==true)||(audioSource[1].isPlaying==true)) {
			yield return 0;
		}
		StopCoroutine("PlayPathCompleteFxWhenReady");
		pool.Despawn(gameObject.transform);
	}

	public void FlipX () {
		Vector3 scale = transform.localScale;
		scale.x = -scale.x;		
		transform.localScale = scale;
	}
	
	/// <summary>
	/// Unlike FlipX, this only forces the facing back to positive, so calling it repeatedly changes
	/// nothing further.
	/// </summary>
	public void ResetFlipX () {
		Vector3 scale = transform.localScale; 
		if (scale.x < 0) {
			scale.x = -scale.x;		
			transform.localScale = scale;
		}
	}

	/// <summary>
	/// Despawn calls this first, so a pooled cube comes back idle with a fresh idle timer.
	/// </summary>
	public void Reset () {
		_pendingState = _animState = ANIM_STATE.IDLE;
		nextAnimTime = UnityEngine.Random.Range(MIN_ANIM_TIME, 5f);
		_playWiggle = false;
	}
	
	/// <summary>
	/// Every clip is looked up before it is played, so a sprite lacking one plays nothing. Only
	/// states with no case, such as IDLE, reach the code after the switch.
	/// </summary>
	private void RandomAnim () {
		if (despawning) {
			return;
		}
		switch (_animState) {
			case ANIM_STATE.HINT: {
				if (character.animation.GetClip("jump")) {
					character.animation.Play("jump"); 
					character.animation.wrapMode = WrapMode.PingPong;
				}
				return;
			}

			// Playing wiggle from time 0 at speed 0 gives a still pose, which Update keeps pinned.
			case ANIM_STATE.ACTIVE_NODRAW: {
				if (character.animation.GetClip("wiggling")) {
					character.animation.Play("wiggling");  
					character.animation["wiggling"].time = 0f;
					character.animation.wrapMode = WrapMode.Once;
					character.animation.Rewind();
					character.animation["wiggling"].speed = 0f;
				}
				return;
			}
				
			case ANIM_STATE.WIGGLE_MORE: {
				if (character.animation.GetClip("wigglingSpeed")) {
					character.animation.Play("wigglingSpeed");
					character.animation.wrapMode = WrapMode.PingPong;
				}
				return;
			}
			
			case ANIM_STATE.ACTIVE_DRAW: {
				if (character.animation.GetClip("wiggling")) {
					character.animation.Play("wiggling");
					character.animation.wrapMode = WrapMode.PingPong;
					character.animation["wiggling"].time = 0f;
                    character.animation["wiggling"].speed = 1f;
				}
				return;
			}
			
			case ANIM_STATE.BOUNCE: {
				if (character.animation.GetClip("DropHit")) {
					character.animation.Play("DropHit");
					character.animation.wrapMode = WrapMode.Once;
				}
				return;
			}
			
			case ANIM_STATE.SWITCH_IN: {
				// ResetFlipX runs first so these one-shot transition clips play unmirrored.
				ResetFlipX();
				if (character.animation.GetClip("SwitchCubeIn")) {
					character.animation.Play("SwitchCubeIn");
					character.animation.wrapMode = WrapMode.Once;
				}
				return;
			}
			
			case ANIM_STATE.SWITCH_OUT: {	
				ResetFlipX();
				if (character.animation.GetClip("SwitchCubeOut")) {
					character.animation.Play("SwitchCubeOut");
					character.animation.wrapMode = WrapMode.Once;
				}
				return;
			}

			case ANIM_STATE.PORTAL_IN: {
				ResetFlipX();
				if (character.animation.GetClip("CubePortalScaleDown")) {
					character.animation.Play("CubePortalScaleDown");
					character.animation.wrapMode = WrapMode.Once;
				}
				return;
			}

			case ANIM_STATE.PORTAL_OUT: {	
				ResetFlipX();
				if (character.animation.GetClip("CubePortalScaleUp")) {
					character.animation.Play("CubePortalScaleUp");
					character.animation.wrapMode = WrapMode.Once;
				}
				return;
			}

			case ANIM_STATE.TRANSFROMCUBE_CUBE: {	
				ResetFlipX();
				if (character.animation.GetClip("TransformCubeToBomb_Cube")) {
					character.animation.Play("TransformCubeToBomb_Cube");
					character.animation.wrapMode = WrapMode.Once;
				}
				return;
			}

			case ANIM_STATE.TRANSFROMCUBE_BOMB: {	
				ResetFlipX();
				if (character.animation.GetClip("TransformCubeToBomb_Bomb")) {
					character.animation.Play("TransformCubeToBomb_Bomb");
					character.animation.wrapMode = WrapMode.Once;
				}
				return;
			}

			case ANIM_STATE.SHUFFLE_IN: {
				ResetFlipX();
				if (character.animation.GetClip("ShuffleCubeIn")) {
					character.animation.Play("ShuffleCubeIn");
					character.animation.wrapMode = WrapMode.Once;
				}
				return;
			}
			
			case ANIM_STATE.SHUFFLE_OUT: {	
				ResetFlipX();
				if (character.animation.GetClip("ShuffleCubeOut")) {
					character.animation.Play("ShuffleCubeOut");
					character.animation.wrapMode = WrapMode.Once;
				}
				return;
			}
			case ANIM_STATE.TRANSFROM_CUBE_EXPLODE: {	
				if (character.animation.GetClip("TransformCubeExplode")) {
					character.animation.Play("TransformCubeExplode");
					character.animation.wrapMode = WrapMode.Once;
				}
				return;
			}
			case ANIM_STATE.ZAPPED: {	
				if (character.animation.GetClip("Zapped")) {
					character.animation.Play("Zapped");
					character.animation.wrapMode = WrapMode.Once;
				}
				return;
			}
			case ANIM_STATE.BOMBSHAKE: {	
				if (character.animation.GetClip("TimeBombShake")) {
					// A random speed between 0.7 and 1.3 keeps several bombs from shaking in step.
					character.animation["TimeBombShake"].speed = UnityEngine.Random.Range(0.7f, 1.3f);
					character.animation.Play("TimeBombShake");
					character.animation.wrapMode = WrapMode.PingPong;
				}
				return;
			}
			case ANIM_STATE.SPAWNBOMB: {	
				if (character.animation.GetClip("spawn_anim")) {
					character.animation["spawn_anim"].speed = 2f;
					character.animation.Play("spawn_anim");
					character.animation.wrapMode = WrapMode.Once;
				}
				return;
			}
		}
		
		if (_animState == ANIM_STATE.IDLE) {
			nextAnimTime = UnityEngine.Random.Range(MIN_ANIM_TIME, MAX_ANIM_TIME);
			if (character.animation.GetClip("wiggling")) {
				character.animation.Play("wiggling");
				character.animation.wrapMode = WrapMode.Once;
				// Setting time to the clip length places the wiggle at its end, showing the final
				// pose rather than playing through.
				character.animation["wiggling"].time = character.animation["wiggling"].length;
				character.GetComponent<tk2dSprite>().color = new Color(255f, 255f, 255f, 255f);

			}
		}
	}

	/// <summary>
	/// Requests are filtered in this order. Ignored while despawning; only SWITCH_IN or SWITCH_OUT
	/// may interrupt a playing switch clip; nothing interrupts Zapped; a request for the current
	/// state does nothing, so its clip is not restarted.
	/// </summary>
	public void SetAnimState (ANIM_STATE anim, bool playSound) { 
		if (despawning) {
			return;
		}
		if (anim != ANIM_STATE.SWITCH_IN && anim!=ANIM_STATE.SWITCH_OUT) {
			if (character.animation.IsPlaying("SwitchCubeIn") || character.animation.IsPlaying("SwitchCubeOut")) {
				return;
			}
		}
		
		if (character.animation.IsPlaying("Zapped")) {
			return;
		}
		if (_animState != anim) {
			if (playSound) {
				PlayCubeSfx(_animState, anim);	
			}
			_playWiggle = anim==ANIM_STATE.ACTIVE_DRAW;
			_animState = _pendingState = anim;
			// Zeroing the timer makes a change to IDLE roll for an idle animation on the next
			// Update.
			nextAnimTime = 0f;
			RandomAnim();
		}
	}
	
	/// <summary>
	/// Every assignment in this class keeps _pendingState equal to _animState.
	/// </summary>
	public ANIM_STATE animState {
		get {
			return _pendingState;
		}
	}
	
	private void PlayCubeSfx (ANIM_STATE currentState, ANIM_STATE newState) {
		if (despawning) {
			return;
		}
		
		switch (newState) {
			case ANIM_STATE.ACTIVE_DRAW: {
				break;
			}
			case ANIM_STATE.IDLE:
			case ANIM_STATE.HINT: {
				break;
			}
		}
	}
}
