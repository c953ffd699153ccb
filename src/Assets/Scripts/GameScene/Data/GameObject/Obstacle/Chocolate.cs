/*
 * Uses the same flags as Block: one life, fixed in place, blocks cubes, destroyable by a nearby
 * path. Its destroy methods defer to GenericObstacle, whose first call queues the removal message.
 */
using UnityEngine;

namespace GameScene.Data.GameObject.Obstacle
{
    public class Chocolate : GenericObstacle
    {
        public Chocolate()
        {
            Life = 1;
            IsMovable = false;
            IsDestroyable = false;
            IsDestroyableByPathNearby = true;
            IsLockCubeInside = false;
            IsBlockingCube = true;

            TypeName = "Chocolate";
        }



        #region GenericObstacle Members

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
