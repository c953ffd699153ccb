/// <summary>
/// Pairs a server message with its checkbox sprite; neither is null-checked here.
/// </summary>
public class MsgNode
{
    public tk2dAnimatedSprite CheckBox { get; set; }

    public ServerMessage Msg { get; set; }
}
