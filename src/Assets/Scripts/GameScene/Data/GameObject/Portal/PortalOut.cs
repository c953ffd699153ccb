/*
 * Exit portal named "PortalOut" whose ExecutePortal queues a warp-out message for the board
 * manager.
 */
using UnityEngine;
using System.Collections.Generic;


namespace GameScene.Data.GameObject.Portal
{
    public class PortalOut : GenericPortal
    {

        public PortalOut()
        {
            this.TypeName = "PortalOut";
        }

        /// <summary>
        /// The base parameterless constructor runs first and creates the message queue.
        /// </summary>
        public PortalOut(string portalName, int pairId)
        {
            this.TypeName = "PortalOut";
            this.PortalName = portalName;
            this.PortalPairId = pairId;
        }

        #region PortalData Members

        public void ExecutePortal(Vector2 position, CubeType cubeType)
        {
            MessageData message = new MessageData();
            message.From = MessageDefinition.PORTAL_OBJECT;
            message.To = MessageDefinition.BOARD_MANAGER;
            message.EventType = 1;//PortalWarpOut

            // Data is [name, pair id, position], sent with event type 1. Unlike PortalIn's
            // message, it carries no cube type, so it has only three items.
            List<object> data = new List<object>();
            data.Add(this.PortalName);
            data.Add(this.PortalPairId);
            data.Add(position);

            message.Data = data;
            this.OutputMessageList.Add(message);
        }

        #endregion
    }
}
