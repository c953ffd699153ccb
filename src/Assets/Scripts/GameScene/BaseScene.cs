/*
 * Serves as the base for game scenes. Start creates the message list and sets isDone.
 * ProcessInput() turns raw Unity input into one press/hold/release call that subclasses override.
 * It returns false while the scene manager is fading. Outside the editor and web player it feeds
 * each touch in turn and stops at the first one a subclass consumes; otherwise it feeds mouse
 * button 0. GetRay maps a screen point through the current scene's camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseScene : MessageHandler
{
    // the game scene's events (GameSceeneManager.MessageReciever); CHANGE_SCENE is SceneStateManager's Open, whose Data[0] is the next state
    public enum MessageEventType
    {
        OPTION = 0, RESUME = 1, NO_MOVE = 2, READY = 3, HIGHLIGHTBOMB = 4, WIN = 5, LOSE = 6, SHUFFLE = 7,
        CHANGE_SCENE = SceneStateManager.SceneEvent.Open,
    }

    #region Variables

    #endregion

    #region Properties

    #endregion
    List<MessageData> messageDatalist;

    public bool isDone;

    #region Methods


    public virtual void Start()
    {
        messageDatalist = new System.Collections.Generic.List<MessageData>();
        isDone = true;
    }

    public virtual void Update()
    {
    }

    public virtual void Init ()
    {
    }

    public virtual void Destroy()
    {
    }

    /// <summary>
    ///     central process input method for the base scene
    /// </summary>
    public bool ProcessInput ()
    {
        // Input is dropped while a fade runs, so taps during a scene transition reach no subclass.
        if (SceneManager.inst != null && SceneManager.inst.IsFading())
            return false;

        if (!(Application.isEditor || Application.isWebPlayer))
        {

            foreach (var touch in Input.touches)
            {
                // Began maps to pressed, Stationary or Moved to hold, and Ended to released. A
                // Canceled touch sets none of the three.
                if (ProcessInput(touch.phase == TouchPhase.Began, touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved, touch.phase == TouchPhase.Ended, touch.position, touch.fingerId))
                {
                    return true;
                }
            }

            return false;
        }

        // The mouse path always reports finger id 0, so subclasses see a single pointer.
        if (ProcessInput(Input.GetMouseButtonDown(0), Input.GetMouseButton(0), Input.GetMouseButtonUp(0), Input.mousePosition, 0))
        {
            return true;
        }                

        return false;
    }

    /// <summary>
    /// The default accepts every input. Overrides return whether they consumed it, and a true
    /// result ends the touch loop above.
    /// </summary>
    public virtual bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
    {
        return true;
    }

    /// <param name="inputPosition"></param>
    /// <returns></returns>
    public Ray GetRay (Vector2 inputPosition)
    {
        // The screen point is used with z set to 0. With no current scene, a default Ray is
        // returned instead.
        if (SceneManager.inst.currentScene != null)
            return SceneManager.inst.currentScene.camera.ScreenPointToRay(new Vector3(inputPosition.x, inputPosition.y, 0));

        return new Ray();
    }

    #endregion
}
