/*
 * On start, multiplies the attached ParticleSystem's start speed and gravity by the object's world
 * X scale, and its start size by half of it.
 */
using UnityEngine;

public class ParticleResize : MonoBehaviour {

	// Use this for initialization
	void Start () {
        ParticleSystem p = gameObject.GetComponent<ParticleSystem>();
        p.startSize = p.startSize * gameObject.transform.lossyScale.x * 0.5f;
        p.startSpeed = p.startSpeed * gameObject.transform.lossyScale.x;
        p.gravityModifier = p.gravityModifier * gameObject.transform.lossyScale.x;
	}
}
