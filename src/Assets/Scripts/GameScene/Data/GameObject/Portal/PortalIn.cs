/*
 * Entry portal named "PortalIn" whose ExecutePortal queues a warp message for the board manager.
 */
using UnityEngine;
using System.Collections.Generic;


namespace GameScene.Data.GameObject.Portal
{
    public class PortalIn : GenericPortal
    {
        public PortalIn()
        {
            this.TypeName = "PortalIn";
        }
        
        /// <summary>
        /// The base parameterless constructor runs first, so the message queue exists before the
        /// name and pair id are set.
        /// </summary>
        public PortalIn(string portalName, int pairId)
        {
            this.TypeName = "PortalIn";
            this.PortalName = portalName;
            this.PortalPairId = pairId;
        }

        #region BoardObjectData Members


        public void ExecutePortal(Vector2 position, CubeType cubeType)
        {
            MessageData message = new MessageData();
            message.From = MessageDefinition.PORTAL_OBJECT;
            message.To = MessageDefinition.BOARD_MANAGER;
            message.EventType = 0;//PortalWarp

            // Data is [name, pair id, position, cube type], sent with event type 0 from
            // PORTAL_OBJECT to BOARD_MANAGER.
            List<object> data = new List<object>();
            data.Add(this.PortalName);
            data.Add(this.PortalPairId);
            data.Add(position);
            data.Add(cubeType);

            message.Data = data;
            this.OutputMessageList.Add(message);
        }

        #endregion
    }
}
