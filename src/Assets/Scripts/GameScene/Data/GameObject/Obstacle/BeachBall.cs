/*
 * One-life obstacle that is movable and blocks cubes but is not flagged destroyable. Destroy and
 * InDirectDestroy just run GenericObstacle's versions, so the first call drops Life to 0 and
 * queues the removal message.
 */
using UnityEngine;

namespace GameScene.Data.GameObject.Obstacle
{
    public class BeachBall : GenericObstacle
    {
        public BeachBall()
        {
            Life = 1;
            IsMovable = true;
            IsDestroyable = false;
            IsDestroyableByPathNearby = false;
            IsLockCubeInside = false;
            IsBlockingCube = true;

            TypeName = "BeachBall";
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
