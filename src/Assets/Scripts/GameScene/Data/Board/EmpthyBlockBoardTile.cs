/*
 * Board tile type named "EmpthyBlockBoardTile" whose Update and Destroy do nothing. It adds
 * Position, CubeData and ObstacleData, and leaves LayerCubeData null.
 */
using UnityEngine;

using GameScene.Data.Board.Interface;
using GameScene.Data.GameObject.Cubes;
using GameScene.Data.GameObject.Obstacle;

namespace GameScene.Data.Board
{
    public class EmpthyBlockBoardTile : GenericBoardTileData
    {
        public EmpthyBlockBoardTile()
        {
            TypeName = "EmpthyBlockBoardTile";
        }

        /// <summary>
        /// Position is plain storage, separate from the inherited PositionInBoard, so setting it
        /// neither moves PositionInScene nor changes TileName.
        /// </summary>
        public Vector2 Position { get; set; }

        public new string TypeName { get { return base.TypeName; } protected set { base.TypeName = value; } }

        public GenericCube CubeData { get; set; }

        public GenericObstacle ObstacleData { get; set; }




        #region GenericBoardTileData Members

        public override void Update()
        {
        }

        public override void Destroy()
        {
        }

        #endregion

    }
}
