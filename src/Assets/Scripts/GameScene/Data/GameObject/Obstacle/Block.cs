/*
 * One-life obstacle that blocks cubes, cannot move, and is flagged destroyable only by a path
 * nearby. Its destroy methods defer to GenericObstacle, which queues a message on the first call.
 */
using UnityEngine;

namespace GameScene.Data.GameObject.Obstacle
{
    public class Block : GenericObstacle
    {
        public Block()
        {
            Life = 1;
            IsMovable = false;
            IsDestroyable = false;
            IsDestroyableByPathNearby = true;
            IsLockCubeInside = false;
            IsBlockingCube = true;

            TypeName = "Block";
        }

        #region BoardObjectData Members

        public override void Update()
        {
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public override void InDirectDestroy()
        {
            base.InDirectDestroy();
        }

        #endregion
    }
}
