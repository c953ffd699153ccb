/*
 * One-life destroyable gel obstacle. Each destroy first runs GenericObstacle's life and removal
 * logic, then always queues an extra message asking the board manager for the gel effect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameScene.Data.GameObject.Obstacle
{
    public class DoubleGel : GenericObstacle
    {
        public DoubleGel()
        {
            Life = 1;
            IsMovable = false;
            IsDestroyable = true;
            IsDestroyableByPathNearby = false;
            IsLockCubeInside = false;
            IsBlockingCube = false;

            TypeName = "DoubleGel";
        }



        #region BoardObjectData Members

        public override void Update()
        {
        }

        public override void Destroy()
        {
            // Runs the base first, so with Life 1 the first call queues two messages in this
            // order: the base's [Score, position] with event 1, then ["gel"] with event 0. The gel
            // message is added on every call, whatever Life is.
            base.Destroy();

            //play sequence effect type gel

            MessageData messageFromObj = new MessageData();
            messageFromObj.From = MessageDefinition.OBSTACLE_OBJECT;
            messageFromObj.To = MessageDefinition.BOARD_MANAGER;
            messageFromObj.EventType = 0;//sequence effect type

            List<object> data = new List<object>();
            data.Add("gel");//effecttype is gel

            messageFromObj.Data = data;
            OutputMessageList.Add(messageFromObj);
        }

        public override void InDirectDestroy()
        {
            // Same order as Destroy, but the base message carries ScoreFromExplosionRadius.
            base.InDirectDestroy();

            //play sequence effect type gel

            MessageData messageFromObj = new MessageData();
            messageFromObj.From = MessageDefinition.OBSTACLE_OBJECT;
            messageFromObj.To = MessageDefinition.BOARD_MANAGER;
            messageFromObj.EventType = 0;//sequence effect type

            List<object> data = new List<object>();
            data.Add("gel");//effecttype is gel

            messageFromObj.Data = data;
            OutputMessageList.Add(messageFromObj);
        }

        #endregion
    }
}
