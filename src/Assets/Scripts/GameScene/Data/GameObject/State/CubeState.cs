using GameScene.Data.GameObject.Interface;


using GameScene.Manager;

namespace GameScene.Data.GameObject.State
{
    public class CubeState
    {
        enum CubeStatus
        {
            Idle,
            Jump,
            Happy
        }
    }
}
