/*
 * One-life destroyable obstacle that neither moves, locks nor blocks cubes. Its destroy methods
 * defer to GenericObstacle, so the first call queues the removal message.
 */
using UnityEngine;

namespace GameScene.Data.GameObject.Obstacle
{
    public class Gel : GenericObstacle
    {
        public Gel()
        {
            Life = 1;
            IsMovable = false;
            IsDestroyable = true;
            IsDestroyableByPathNearby = false;
            IsLockCubeInside = false;
            IsBlockingCube = false;

            TypeName = "Gel";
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
