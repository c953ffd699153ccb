// The host's part: the art of the Facebook popups (the mail, invite and passport popups): the prefabs that their
// Inspector fields name, blank placeholders for a friend's row and the invite row.
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void SocialArt(Transform[] prefabs)
		{
			foreach (POPUP_TYPE mail in new POPUP_TYPE[] { POPUP_TYPE.MAIL, POPUP_TYPE.MSG_CENTER })
			{
				MailPopup popup = prefabs[(int)mail].GetComponent<MailPopup>();
				popup.MessageNodePrefab = Prefab("MessageNode");
				popup.InviteNodePrefab = Prefab("InviteNode");
				popup.ReloadPrefab = Prefab("Reload");
			}
			InvitePopup invite = prefabs[(int)POPUP_TYPE.INVITEPOPUP].GetComponent<InvitePopup>();
			invite.MessageNodePrefab = Prefab("MessageNode");
			invite.ReloadPrefab = Prefab("Reload");
			PassportRollPopup roll = prefabs[(int)POPUP_TYPE.LOTTOPOPUP].GetComponent<PassportRollPopup>();
			roll.passportSuccess = Prefab("PassportSuccess");
			roll.passportFail = Prefab("PassportFail");
			roll.heartSuccess = Prefab("HeartSuccess");
		}
	}
}
