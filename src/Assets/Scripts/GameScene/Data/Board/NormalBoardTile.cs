using UnityEngine;

using GameScene.Data.Board.Interface;
using GameScene.Data.GameObject.Cubes;
using GameScene.Data.GameObject.Obstacle;

namespace GameScene.Data.Board
{
    public class NormalBoardTile :  GenericBoardTileData
    {
        public NormalBoardTile()
        {
            TypeName = "NormalBoardTile";
            LayerCubeData = new GenericCube[3];
        }

        public Vector2 Position { get; set; }

        public string TypeName { get; protected set; }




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
