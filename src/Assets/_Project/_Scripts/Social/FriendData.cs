using System.Collections.Generic;

public class FriendData
{
	public string SocialId;
	public string Name;
}

public class FriendDataList : List<FriendData>
{
}

public class InvitableFriendData
{
	public string InvitationId;
	public string Name;
	public string ProfilePictureUrl;
}

public class InvitableFriendList : List<InvitableFriendData>
{
}
