/*
 * Declares only a private Idle, Jump and Happy status enum inside CubeState.
 */
using GameScene.Data.GameObject.Interface;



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
