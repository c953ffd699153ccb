/*
 * Base for board obstacles. Each subclass sets Life and the behavior flags, and a grid position
 * maps to a scene position. Destroy or InDirectDestroy lowers Life and, once it reaches 0, queues
 * a message to the board manager in OutputMessageList; the two differ only in which score they
 * send. Update is left to subclasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using GameScene.Data.GameObject.Interface;


namespace GameScene.Data.GameObject.Obstacle
{
    public abstract class GenericObstacle : IGameObject
    {
        public enum ObstacleEventType
        {
            Create,
            DirectDestroy,
            InDirectDestroy
        }

        public const int TILE_WIDTH = 80;
        public const int TILE_HEIGHT = 80;
        public const int STARTLOCATION_X = 0;
        public const int STARTLOCATION_Y = 0;

        #region IGameObject members

        private Vector2 _boardPosition;
        public GenericObstacle()
        {
            this.OutputMessageList = new List<MessageData>();
            this.IsMovable = false;
        }

        public Vector2 PositionInBoard
        {
            get { return _boardPosition; }
            set
            {
                _boardPosition = value;
                // Unlike the other board objects, no start offset is added and y is not flipped:
                // grid (2,5) gives (160, 400, -12).
                PositionInScene = new Vector3(_boardPosition.x * TILE_WIDTH, _boardPosition.y * TILE_HEIGHT, -12);
            }
        }

        public bool IsMovable { get; protected set; }

        public bool IsDestroyable { get; protected set; }

        public bool IsDestroyableByPathNearby { get; protected set; }

        public bool IsLockCubeInside { get; protected set; }

        public bool IsBlockingCube { get; protected set; }

        public Transform SceneObject { get; set; }

        public String TypeName { get; protected set; }

        /// <summary>
        /// Neither score is set here, and BeachBall, Block, Cage, Chocolate, Gel and DoubleGel
        /// leave both at 0.
        /// </summary>
        public int Score { get; protected set; }

        public int ScoreFromExplosionRadius { get; protected set; }

        public List<MessageData> OutputMessageList { get; protected set; }

        public Vector3 PositionInScene { get; set; }
        #endregion

        #region GenericObstacleData members

        public abstract void Update();

        public virtual void Destroy()
        {
            this.Life -= 1;
            // Life is not clamped. With Life 1, the first call gives 0 and queues the message, and
            // each later call goes below 0 and queues another.
            if (this.Life <= 0)
            {
                MessageData messageFromObst = new MessageData();
                messageFromObst.From = MessageDefinition.OBSTACLE_OBJECT;
                messageFromObst.To = MessageDefinition.BOARD_MANAGER;
                messageFromObst.EventType = 1;

                List<object> data = new List<object>();
                // Data is [Score, position], sent with event type 1 from OBSTACLE_OBJECT to
                // BOARD_MANAGER.
                data.Add(this.Score);
                data.Add(PositionInBoard);
                messageFromObst.Data = data;

                this.OutputMessageList.Add(messageFromObst);
            }
        }

        public virtual void InDirectDestroy()
        {
            this.Life -= 1;
            if (this.Life <= 0)
            {
                MessageData messageFromObst = new MessageData();
                messageFromObst.From = MessageDefinition.OBSTACLE_OBJECT;
                messageFromObst.To = MessageDefinition.BOARD_MANAGER;
                messageFromObst.EventType = 1;

                List<object> data = new List<object>();
                // Same message as Destroy, except the score is ScoreFromExplosionRadius.
                data.Add(this.ScoreFromExplosionRadius);
                data.Add(PositionInBoard);
                messageFromObst.Data = data;

                this.OutputMessageList.Add(messageFromObst);
            }
        }

        #endregion

        public int Life { get; protected set; }

        public void SetBoardPosition(int x, int y)
        {
            this.PositionInBoard = new Vector2(x, y);
        }
    }
}
