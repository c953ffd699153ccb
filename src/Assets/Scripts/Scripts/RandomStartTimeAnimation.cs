/*
 * On start, sets the named clip's playback time to a random point within its length.
 */
using UnityEngine;

public class RandomStartTimeAnimation : MonoBehaviour {

	// Use this for initialization
	void Start () {

        animation[ClipName].time = Random.Range(0f, animation[ClipName].length);
	}

    public string ClipName;
}
