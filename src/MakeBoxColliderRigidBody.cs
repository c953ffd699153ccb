/*
 * Gives each tk2d sprite under this object that already has a BoxCollider a Rigidbody, once at
 * Start. Plain, animated and sliced sprites are found by three separate child searches and handled
 * the same way.
 */
using UnityEngine;

public class MakeBoxColliderRigidBody : MonoBehaviour {

	tk2dSprite[] sprites;
	tk2dAnimatedSprite[] animSprites;
	tk2dSlicedSprite[] sliceSprites;
	
	void Start () {
		sprites = transform.GetComponentsInChildren <tk2dSprite>();

		foreach (tk2dSprite tempSprite in sprites) {

			BoxCollider tempBox = tempSprite.gameObject.GetComponent <BoxCollider> ();

			// Sprites without a BoxCollider are skipped. The body is kinematic with gravity off
			// and mass 1, so physics forces never move it and only its Transform does.
			if (tempBox != null) {
				Rigidbody tempRigidBody = tempSprite.gameObject.AddComponent <Rigidbody>();
				tempRigidBody.mass = 1.0f;
				tempRigidBody.angularDrag = 0.0f;
				tempRigidBody.useGravity = false;
				tempRigidBody.isKinematic = true;
			}
		}



		animSprites = transform.GetComponentsInChildren <tk2dAnimatedSprite>();
		
		foreach (tk2dAnimatedSprite tempSprite in animSprites) {
			
			BoxCollider tempBox = tempSprite.gameObject.GetComponent <BoxCollider> ();
			
			if (tempBox != null) {
				Rigidbody tempRigidBody = tempSprite.gameObject.AddComponent <Rigidbody>();
				tempRigidBody.mass = 1.0f;
				tempRigidBody.angularDrag = 0.0f;
				tempRigidBody.useGravity = false;
				tempRigidBody.isKinematic = true;
			}
		}



		sliceSprites = transform.GetComponentsInChildren <tk2dSlicedSprite>();
		
		foreach (tk2dSlicedSprite tempSprite in sliceSprites) {
			
			BoxCollider tempBox = tempSprite.gameObject.GetComponent <BoxCollider> ();
			
			if (tempBox != null) {
				Rigidbody tempRigidBody = tempSprite.gameObject.AddComponent <Rigidbody>();
				tempRigidBody.mass = 1.0f;
				tempRigidBody.angularDrag = 0.0f;
				tempRigidBody.useGravity = false;
				tempRigidBody.isKinematic = true;
			}
		}
	}

}
