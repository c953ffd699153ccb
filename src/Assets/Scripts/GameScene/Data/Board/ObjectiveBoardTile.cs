/*
 * NormalBoardTile variant named "ObjectiveBoardTile" with no-op Update and Destroy.
 */
using UnityEngine;

using GameScene.Data.Board.Interface;
using GameScene.Data.GameObject.Cubes;
using GameScene.Data.GameObject.Obstacle;

namespace GameScene.Data.Board
{
    public class ObjectiveBoardTile :  NormalBoardTile
    {
        public ObjectiveBoardTile()
        {
            // The base constructor has already set the NormalBoardTile name and array; both are
            // replaced here.
            TypeName = "ObjectiveBoardTile";
            LayerCubeData = new GenericCube[3];
        }

        /// <summary>
        /// Hides NormalBoardTile.Position with its own storage, so which value is read depends on
        /// the reference's declared type.
        /// </summary>
        public new Vector2 Position { get; set; }

        public new string TypeName { get { return base.TypeName; } protected set { base.TypeName = value; } }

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
