/*
 * Reports a payment event described by a colon-separated string passed to Init, read as
 * kind:amount:reference. Start first fills in generic reward texts, then the switch overwrites
 * them for the four known kinds. Charge and chargeback_reversal show an enabled checkmark,
 * full-colour gold and a positive amount. Chargeback and refund show a disabled checkmark, grey
 * gold and a negated amount. An unknown kind keeps the generic texts and leaves the gold labels
 * untouched.
 */
using UnityEngine;
using JsonFx.Json;

public class FacebookPurchasePopup : BasePopup
{
	private Button buttonOK;
	private Button buttonClose;
	private tk2dTextMesh titleText;
	private tk2dTextMesh detailText;
	private tk2dTextMesh refId;
	private tk2dTextMesh refTitle;

	private string rawMessage;
	private void Start()
	{
		node = transform.FindChild("TransformNode");
		
		buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
		buttonOK = node.FindChild("ButtonOK").gameObject.GetComponent<Button>();
		buttonOK.SetText(Localization.res.OK.ToUpper());

		Localization.setLocalizeText(node, "Title", Localization.res.RewardTitle.ToUpperInvariant());
		// Replaces the "[Level]" placeholder with the user's current levelId before the text is
		// uppercased.
		string body = Localization.res.RewardDetail.Replace("[Level]",Main.inst.userInfo.levelId.ToString()).ToUpperInvariant();
		Localization.setLocalizeText(node, "Body", body);
		Localization.setLocalizeText(node, "Ref", Localization.res.ReferenceNumber.ToUpperInvariant());
		tk2dAnimatedSprite check = node.FindChild("Bg2").FindChild("Checkmark").GetComponent<tk2dAnimatedSprite>();
		tk2dSprite gold = node.FindChild("Bg2").FindChild("Gold").GetComponent<tk2dSprite>();
		tk2dTextMesh goldPositive = node.FindChild("Bg2").FindChild("GoldPositive").GetComponent<tk2dTextMesh>();
		tk2dTextMesh goldNegative = node.FindChild("Bg2").FindChild("GoldNegative").GetComponent<tk2dTextMesh>();

		// Fields are read by index, so the message needs at least three parts. For example,
		// "refund:500:abc" splits into ["refund", "500", "abc"], shows "-500" in the negative
		// label and "abc" as the reference.
		string[] x = rawMessage.Split (':');
		switch(x[0])
		{
		case "charge":
			Localization.setLocalizeText(node, "Title", Localization.res.FacebookPurchaseSuccessTitle.ToUpper());
			Localization.setLocalizeText(node, "Body", Localization.res.FacebookPurchaseSuccess.ToUpper());
			check.Play("enable");
			gold.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			goldPositive.text = x[1];
			goldPositive.Commit();
			// The opposite label is blanked so that only one signed amount is visible.
			goldNegative.text = string.Empty;
			goldNegative.Commit();
			break;
		case "chargeback_reversal":
			Localization.setLocalizeText(node, "Title", Localization.res.FacebookPurchaseSuccessTitle.ToUpper());
			Localization.setLocalizeText(node, "Body", Localization.res.FacebookPurchaseChargeBackReversal.ToUpper());
			check.Play("enable");
			gold.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			goldPositive.text = x[1];
			goldPositive.Commit();
			goldNegative.text = string.Empty;
			goldNegative.Commit();
			break;
		case "chargeback":
			Localization.setLocalizeText(node, "Title", Localization.res.FacebookPurchaseChargeBackTitle.ToUpper());
			Localization.setLocalizeText(node, "Body", Localization.res.FacebookPurchaseChargeBack.ToUpper());
			check.Play("disable");
			gold.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
			goldNegative.text = "-"+x[1];
			goldNegative.Commit();
			goldPositive.text = string.Empty;
			goldPositive.Commit();
			break;
		case "refund":
			Localization.setLocalizeText(node, "Title", Localization.res.FacebookPurchaseRefundTitle.ToUpper());
			Localization.setLocalizeText(node, "Body", Localization.res.FacebookPurchaseRefund.ToUpper());
			check.Play("disable");
			gold.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
			goldNegative.text = "-"+x[1];
			goldNegative.Commit();
			goldPositive.text = string.Empty;
			goldPositive.Commit();
			break;
		}

		refId = node.FindChild("RefID").gameObject.GetComponent<tk2dTextMesh>();
		// The reference is taken from the third field whatever the kind, including an unrecognised
		// one.
		refId.text = x[2];
		refId.Commit();

		btnList.Add(buttonClose);
		btnList.Add(buttonOK);
		
		toShow = true;
	}
	
	public override void Update()
	{
		base.Update();
	}

	public override void Init(string param)
	{
		base.Init (param);
		rawMessage = param;
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if(toDestroy)
			return false;
		
		// Close and OK behave the same: both only despawn the popup.
		if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.DespawnPopup(this, false);
			return true;
		}
		
		if (buttonOK != null && buttonOK.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.DespawnPopup(this, false);
			return true;
		}
		return false;
	}
}
