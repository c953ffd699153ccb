/*
 * Configures Transition components: a number that counts to a target on a text label, and a move
 * to a position that IsMoving polls through the node named "pos".
 */
using UnityEngine;

public class AnimationDriver
{
	// for running text
	public static void SetupRunningText(GameObject fx, int start, int target, float time, string format = "0")
	{
		// The label shows the start value at once, before the transition begins.
		tk2dTextMesh label = fx.GetComponent<tk2dTextMesh>();
		label.text = string.Empty + start;
		label.Commit();
		
		Transition trans = fx.GetComponent<Transition>();
		// Existing nodes are kept, unlike SetupMovingSprite, which clears them.
		TransitionNode nodeRT = trans.AddNode(string.Empty);
		nodeRT.type = TRANS_TYPE.NUMBER;
		nodeRT.target.x = target;
		nodeRT.startTime = 0f;
		nodeRT.duration = time;
        nodeRT.textFormat = format;
		trans.CommitNode(nodeRT);
	}

	// for sprite position move
	public static void SetupMovingSprite(Transition fx, Vector3 target, float time, MathUtils.EaseEquation ease = null)
	{
		// Clearing first makes a new move replace any move in progress and leaves one "pos" node
		// for IsMoving.
		fx.Reset();
		fx.ClearAllNode();

		TransitionNode node = fx.AddNode("pos");
		node.type = TRANS_TYPE.POSITION;
		node.target.x = target.x;
		node.target.y = target.y;
		node.target.z = target.z;
		node.startTime = 0f;
		node.duration = time;

		if (ease != null) {
            node.EaseSRTX = ease;
            node.EaseSRTY = ease;
			node.EaseSRTZ = ease;
		}

		fx.CommitNode(node);
	}

	public static bool IsMoving(Transition fx)
	{
		TransitionNode node = fx.GetNode("pos");
		// No "pos" node means no move was set up, reported as not moving.
		if (node == null) return false;

		return !node.finished;
	}
}
