/*
 * Base for board tiles. Setting a grid position derives the tile's name and scene position, and
 * the tile holds any portal, teleport, mine factory and layered cube data placed on it. Once a
 * scene object is assigned, the tile records that BoxCollider's width and can shrink, enlarge,
 * reset or zero the collider from it. Subclasses supply Update and Destroy.
 */
using UnityEngine;

using GameScene.Data.Board.Interface;
using GameScene.Data.GameObject.Cubes;
using GameScene.Data.GameObject.MineFactory;
using GameScene.Data.GameObject.Obstacle;
using GameScene.Data.GameObject.Portal;
using GameScene.Data.GameObject.Teleport;

namespace GameScene.Data.Board
{
    public abstract class GenericBoardTileData : IBoardTile
    {
        /// <summary>
        /// Maps the grid to the scene: column x lands at x*80+43 and row y at 672-y*80, so rows
        /// move down the screen as y grows.
        /// </summary>
        public const float TILE_WIDTH = 80.0f;
        public const float TILE_HEIGHT = 80.0f;
        public const int STARTLOCATION_X = 43;
        public const int STARTLOCATION_Y = 672;

        /// <summary>
        /// Static and writable, so a change applies to every tile's next reduceCollision or
        /// EnlargeCollision call.
        /// </summary>
        public static float SNAP_COLLISION_SCALE = 0.4f;

        private Vector2 _boardPosition;
        public string TileName;

        public Vector2 PositionInBoard
        {
            get { return _boardPosition; } set
            {
                // Example: (2,5) gives TileName "Tile25" and a scene position of (203, 272, 0).
                // Coordinates are truncated to int only in the name, and each assignment also logs
                // a warning.
                TileName = "Tile" + ((int)value.x).ToString() + ((int)value.y).ToString();
                _boardPosition = value;
                float posX = _boardPosition.x * TILE_WIDTH + GenericBoardTileData.STARTLOCATION_X;
                float posY = GenericBoardTileData.STARTLOCATION_Y - _boardPosition.y * TILE_HEIGHT;
                Debug.LogWarning("GenericBoardTileData BoardPosX:"+_boardPosition.x+" BoardPosY:"+_boardPosition.y +" ScenePosX:"+posX+" ScenePosY:"+posY) ;
                PositionInScene = new Vector3(posX, posY, 0);
            }
        }

        public Vector3 PositionInScene { get; set; }

        public string TypeName { get; protected set; }

        private Transform _tileSceneObject;
        float collisionScale;
        public Transform TileSceneObject
        {
            get { return _tileSceneObject; }
            set { 
                _tileSceneObject = value;
                // Reads the collider's width, and that collider must be a BoxCollider. It must be
                // assigned before any collision method runs, since those methods use both the
                // object and collisionScale.
                collisionScale = ((BoxCollider)TileSceneObject.transform.collider).size.x;
            }
        }

        public Transform LineConnectObject { get; set; }
        public Transform LineAnchorObject { get; set; }

        #region IBoardTile members

        /// <summary>
        /// Tile have 1 PortalData
        /// So this property data is a data set for 1 portal
        /// </summary>
        public GenericPortal PortalData { get; set; }

        public GenericTeleport TeleportData { get; set; }

        public GenericMineFactory MineFactoryData { get; set; }

        public GenericCube[] LayerCubeData { get; set; }



        #endregion




        public void disableCollision() {
            BoxCollider collider = TileSceneObject.transform.collider as BoxCollider;
            collider.size = Vector3.zero;
            
        }

        public void reduceCollision()
        {
             BoxCollider collider = TileSceneObject.transform.collider as BoxCollider;
            // Sets x and y to 40 percent of the recorded width, so 80 becomes 32. Depth keeps the
            // collider's current value.
            Vector3 newColliderSize = new Vector3(collisionScale*SNAP_COLLISION_SCALE,collisionScale*SNAP_COLLISION_SCALE,collider.size.z*1);
            collider.size = newColliderSize;
            
        }

        public void EnlargeCollision() {
            BoxCollider collider = TileSceneObject.transform.collider as BoxCollider;
            // Sets x and y to 1.4 times the recorded width, so 80 becomes 112.
            Vector3 newColliderSize = new Vector3(collisionScale*(SNAP_COLLISION_SCALE+1), collisionScale * (SNAP_COLLISION_SCALE + 1), collider.size.z * 1);
            collider.size = newColliderSize;
        }

        public void resetCollision()
        {
            BoxCollider collider = TileSceneObject.transform.collider as BoxCollider;
            // Restores x and y to the recorded width but keeps the current depth, so after
            // disableCollision the depth stays zero.
            Vector3 newColliderSize = new Vector3(collisionScale, collisionScale, collider.size.z * 1);
            collider.size = newColliderSize;
        }
        #region BoardTileData Members

        public abstract void Update();

        public abstract void Destroy();

        #endregion
    }
}
