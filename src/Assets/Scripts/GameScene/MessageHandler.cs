using UnityEngine;

public class MessageHandler : MonoBehaviour
{
    public virtual bool MessageReciever(MessageData data)
    {
        return false;
    }
}
