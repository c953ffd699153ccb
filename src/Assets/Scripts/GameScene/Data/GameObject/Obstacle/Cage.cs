/*
 * One-life destroyable obstacle that locks the cube inside instead of blocking cubes. Both destroy
 * methods defer to GenericObstacle, which queues a removal message once Life reaches 0.
 */
using UnityEngine;

namespace GameScene.Data.GameObject.Obstacle
{
    public class Cage : GenericObstacle
    {
        public Cage()
        {
            Life = 1;
            IsMovable = false;
            IsDestroyable = true;
            IsDestroyableByPathNearby = false;
            IsLockCubeInside = true;
            IsBlockingCube = false;

            TypeName = "Cage";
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
