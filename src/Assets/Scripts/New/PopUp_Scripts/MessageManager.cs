/// <summary>
/// The numbers of the purchase messages (PurchaseUtility.OutputMessageList) and of the Back key's event, as the popups read them.
/// The purchase events themselves are PurchaseUtility.PurchaseEventType.
/// </summary>
public class MessageManager
{
    public enum MessageDestination
    {
        PurchaseUtility = MessageDefinition.PURCHASE_UTILITY,
        PurchasePopup = MessageDefinition.GETGOLD_POPUP,
    }

    public enum MessageEventType
    {
        SceneEvent = (int)SceneStateManager.SceneEvent.Close,
    }
}
