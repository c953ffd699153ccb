/*
 * Base data for a board teleport: a name, a one-character group id, a numeric id, a grid position
 * mapped to a scene position at depth 5, and a queue of outgoing messages. Its Update, Destroy,
 * InDirectDestroy and ExecuteTeleport do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using GameScene.Data.Board;
using GameScene.Data.GameObject.Interface;

namespace GameScene.Data.GameObject.Teleport
{
    public class GenericTeleport : IGameObject
    {
        private Vector2 _boardPosition;
        public float TILE_WIDTH = 80.0f;
        public float TILE_HEIGHT = 80.0f;
        public int STARTLOCATION_X = 43;
        public int STARTLOCATION_Y = 672;
        public GenericTeleport()
        {
            OutputMessageList = new List<MessageData>();
        }

        public GenericTeleport(String teleportName, char groupId)
        {
            this.TeleportName = teleportName;
            this.TeleportGroupId = groupId;
        }
        #region IGameObject members

        public Transform SceneObject { get; set; }

        public Vector2 PositionInBoard
        {
            get { return _boardPosition; }
            set
            {
                _boardPosition = value;
                float posX = _boardPosition.x * GenericBoardTileData.TILE_WIDTH + STARTLOCATION_X;
                float posY = STARTLOCATION_Y - _boardPosition.y * GenericBoardTileData.TILE_HEIGHT;
                // Grid (2,5) gives (203, 272, 5), using the shared tile size and this object's
                // start offsets.
                PositionInScene = new Vector3(posX, posY, 0);
                PositionInScene = PositionInScene + new Vector3(0, 0, 5);
            }
        }

        public String TeleportName { get; protected set; }

        public String TypeName { get; protected set; }

        /// <summary>
        /// Set only by Teleport's three-argument constructor; otherwise it stays 0.
        /// </summary>
        public int TeleportId { get; protected set; }

        /// <summary>
        /// A char, so each group is identified by a single character.
        /// </summary>
        public char TeleportGroupId { get; protected set; }

        public List<MessageData> OutputMessageList { get; protected set; }

        public Vector3 PositionInScene { get; set; }
        #endregion

        #region GenericTeleportData members

        public virtual void Update()
        {
        }

        public virtual void Destroy()
        {
        }

        public virtual void InDirectDestroy()
        {
        }

        public virtual void ExecuteTeleport(Vector2 position, CubeType cubeType)
        {
        }
        #endregion

        public void ClearOutputMessageList()
        {
            // Replaces the list, so earlier references still hold the old messages.
            OutputMessageList = new List<MessageData>();
        }
    }
}
