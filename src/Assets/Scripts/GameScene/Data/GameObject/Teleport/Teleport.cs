/*
 * Teleport with TypeName "Teleport". The base parameterless constructor runs first, so the message
 * queue exists, and the three-argument form also sets TeleportId. Its ExecuteTeleport has an empty
 * body.
 */
using UnityEngine;

using GameScene.Data.GameObject.Interface;
using GameScene.Data.GameObject.Cubes;
using GameScene.Data.Board;

namespace GameScene.Data.GameObject.Teleport
{
    public class Teleport : GenericTeleport
    {
        
        public Teleport()
        {
            this.TypeName = "Teleport";
        }
        public Teleport(string teleportName, char groupId, int teleportId)
        {
            this.TypeName = "Teleport";
            this.TeleportName = teleportName;
            this.TeleportGroupId = groupId;
            this.TeleportId = teleportId;
        }

        #region TeleportData Members

        public void ExecuteTeleport(Vector2 position, CubeType cubeType)
        {
        }

        #endregion
    }
}
