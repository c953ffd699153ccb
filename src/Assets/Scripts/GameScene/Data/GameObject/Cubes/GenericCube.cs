/*
 * Data for one cube on the board. Setting its grid position computes a scene position whose depth
 * comes from the cube type's configured tile layer. The destroy methods do not act directly; they
 * queue messages for the board manager in OutputMessageList, which the owner reads and then
 * empties with ClearOutputMessageList. Type has to be set before the position, because the
 * position setter looks up that type's config.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using GameScene.Data.Board;
using GameScene.Data.GameObject.Interface;

namespace GameScene.Data.GameObject.Cubes
{
    public class GenericCube : IGameObject
    {
        /// <summary>
        /// Create is 0, DirectDestroyCube 1, InDirectDestroy 2 and Combine 3 by position, so
        /// reordering the members renumbers the messages.
        /// </summary>
        public enum CubeEventType
        {
            Create,
            DirectDestroyCube,
            InDirectDestroy,
            Combine
        }

        private Vector2 _boardPosition;
        public float TILE_WIDTH = 80.0f;
        public float TILE_HEIGHT = 80.0f;
        public int STARTLOCATION_X = 43;
        public int STARTLOCATION_Y = 672;

        public GenericCube()
        {
            OutputMessageList = new List<MessageData>();
        }

        #region IGameObject members

        public Transform SceneObject { get; set; }

        public Vector2 PositionInBoard
        {
            get { return _boardPosition; }
            set
            {
                _boardPosition = value;
                // Uses the shared tile size from GenericBoardTileData with this cube's own start
                // offsets, which default to 43 and 672.
                float posX = _boardPosition.x * GenericBoardTileData.TILE_WIDTH + STARTLOCATION_X;
                float posY = STARTLOCATION_Y - _boardPosition.y * GenericBoardTileData.TILE_HEIGHT;
                PositionInScene = new Vector3(posX, posY, 0);

                // The config lookup needs Type to be set first. The config's TileLayer string must
                // name a TileLayer member, or Enum.Parse throws. Depth becomes the layer's number
                // times 50, so layer value 2 at grid (2,5) gives (203, 272, 100).
                CubeConfig config = CubeManager.inst.cubeConfigList[Type];
                TileLayer layer = (TileLayer)Enum.Parse(typeof(TileLayer), config.TileLayer);
                PositionInScene = PositionInScene + new Vector3(0, 0, (int)layer * 50);
            }
        }

        public String TypeName { get; protected set; }

        public List<MessageData> OutputMessageList { get; protected set; }

        public Vector3 PositionInScene { get; set; }
        #endregion


        public tk2dSprite cubeSprite { get; set; }

        #region BoardObjectData members

        public virtual void Update()
        {
        }

        public virtual void Destroy()
        {
            // Queues a message from CUBE_OBJECT to BOARD_MANAGER with Data [0, position, type].
            // Nothing reaches the board until the owner reads OutputMessageList.
            MessageData messageFromCube = new MessageData();
            messageFromCube.From = MessageDefinition.CUBE_OBJECT;
            messageFromCube.To = MessageDefinition.BOARD_MANAGER;
            messageFromCube.EventType = (int)GenericCube.CubeEventType.DirectDestroyCube;

            List<object> data = new List<object>();
            data.Add(0);//zero score
            data.Add(PositionInBoard);//destroy cube position
            data.Add(Type);//destroy cube type
            messageFromCube.Data = data;

            OutputMessageList.Add(messageFromCube);
        }

        /// <summary>
        /// Builds the same message as Destroy, with a zero score, the position and the type.
        /// </summary>
        public virtual void DestroyNoScore()
        {
            MessageData messageFromCube = new MessageData();
            messageFromCube.From = MessageDefinition.CUBE_OBJECT;
            messageFromCube.To = MessageDefinition.BOARD_MANAGER;
            messageFromCube.EventType = (int)GenericCube.CubeEventType.DirectDestroyCube;

            List<object> data = new List<object>();
            data.Add(0);//zero score
            data.Add(PositionInBoard);//destroy cube position
            data.Add(Type);//destroy cube type
            messageFromCube.Data = data;

            OutputMessageList.Add(messageFromCube);
        }

        /// <summary>
        /// Also queues the same three-item DirectDestroyCube message as Destroy.
        /// </summary>
        public virtual void InDirectDestroy()
        {
            MessageData messageFromCube = new MessageData();
            messageFromCube.From = MessageDefinition.CUBE_OBJECT;
            messageFromCube.To = MessageDefinition.BOARD_MANAGER;
            messageFromCube.EventType = (int)GenericCube.CubeEventType.DirectDestroyCube;

            List<object> data = new List<object>();
            data.Add(0);//zero score
            data.Add(PositionInBoard);//destroy cube position
            data.Add(Type);//destroy cube type
            messageFromCube.Data = data;

            OutputMessageList.Add(messageFromCube);
        }

        public virtual void UpdateMove()
        {
        }
        #endregion

        public CubeType Type { get; set; }

        public void ClearOutputMessageList()
        {
            // Replaces the list rather than clearing it, so a reference taken earlier still holds
            // the old messages.
            OutputMessageList = new List<MessageData>();
        }

        public void SetBoardPosition(int x, int y)
        {
            this.PositionInBoard = new Vector2(x, y);
        }



        #region iGameObject Members

        public virtual void Consequence()
        {
        }

        #endregion
    }
}
