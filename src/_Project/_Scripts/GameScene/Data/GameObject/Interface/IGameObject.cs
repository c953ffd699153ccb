/*
 * Describes a board object with a scene transform, board and scene positions, an outgoing message
 * list, an Update method and two destroy methods.
 */
using UnityEngine;
using GameScene.Data.Board;
using System.Collections.Generic;

namespace GameScene.Data.GameObject.Interface
{
	public interface IGameObject
	{
		// Getter or Setter
		Transform SceneObject{get;}
		Vector2 PositionInBoard{get;}
		string TypeName{get;}
		List<MessageData> OutputMessageList {get;}
		Vector3 PositionInScene{get;}
		// Function
		void Update();
		void Destroy();
		void InDirectDestroy();
	}
}
