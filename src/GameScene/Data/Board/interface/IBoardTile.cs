using UnityEngine;
using GameScene.Data.GameObject;
using GameScene.Data.GameObject.Cubes;

namespace GameScene.Data.Board.Interface
{
	/// <summary>
	/// PositionInBoard is settable here, while PositionInScene is read-only.
	/// </summary>
	public interface IBoardTile
	{
		// Getter or Setter
		Vector2 PositionInBoard{get;set;}
		/// <summary>
		/// Read-only, so moving a tile goes through PositionInBoard or the scene object.
		/// </summary>
		Vector3 PositionInScene{get;}
		string TypeName{get;}
		// Game Object of the tile for view
		Transform TileSceneObject{get;}
		// All cube data in the tile
		GenericCube[] LayerCubeData{get;set;}
	}
}
