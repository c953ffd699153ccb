/*
 * Announces a newly unlocked booster. Init parses the booster name into BoosterContent, and Start
 * uses that value to play the matching icon clip, show its localized name and instantiate its
 * description prefab. Tapping Next loads the LevelSelect scene.
 */
using UnityEngine;

public class BoosterUnlockedPopup : BasePopup 
{
    /// <summary>
    /// The order of these values is the index into boosterContentPrefab, and each name must also
    /// match an icon animation clip.
    /// </summary>
    public enum BoosterContent
    {
        ShuffleGameBoard,
        RemoveOneFruit,
        SwitchTwoFruits,
        DestroyCastle
    }

    /// <summary>
    /// Needs one prefab per BoosterContent value in enum order, e.g. index 3 for DestroyCastle, or
    /// the lookup in Start goes out of range.
    /// </summary>
    public Transform[] boosterContentPrefab;
	
	private Button buttonNext;
	
	private tk2dTextMesh titleText;
	private tk2dTextMesh boosterText;
	private tk2dAnimatedSprite boosterIcon;

    private BoosterContent boosterContent;
	
	// Use this for initialization
	void Start () 
    {
        node = transform.FindChild("TransformNode");

        buttonNext = node.FindChild("ButtonNext").gameObject.GetComponent<Button>();
        buttonNext.SetText(Localization.res.OK.ToUpper());
        Localization.setLocalizeText(node.transform, "Title", Localization.res.BoosterUnlockedTitle.ToUpper());

        boosterIcon = node.FindChild("NamePanel").FindChild("Plank").FindChild("Booster").GetComponent<tk2dAnimatedSprite>();
        boosterIcon.Play(boosterContent.ToString());

        string boosterName = string.Empty;
        switch (boosterContent)
        {
            case BoosterContent.ShuffleGameBoard:
                boosterName = Localization.res.ShuffleGameBoardTitleText.ToUpper();
                break;
            case BoosterContent.RemoveOneFruit:
                boosterName = Localization.res.RemoveOneFruitTitleText.ToUpper();
                break;
            case BoosterContent.SwitchTwoFruits:
                boosterName = Localization.res.SwitchTwoFruitsTitleText.ToUpper();
                break;
            case BoosterContent.DestroyCastle:
                boosterName = Localization.res.DestroyCastleTitleText.ToUpper();
                break;
        }

        Transform lblObtainedBooster = node.FindChild("NamePanel").FindChild("Plank").transform;

        Localization.setLocalizeText(lblObtainedBooster, "Text", boosterName);

        //DescriptionText
        Transform boosterContentIns =  Instantiate(boosterContentPrefab[(int)boosterContent], Vector3.zero, Quaternion.identity) as Transform;
        // Parented under TransformNode so the description follows the popup's transform.
        boosterContentIns.parent = transform.FindChild("TransformNode");
        boosterContentIns.localScale = Vector3.one;
        boosterContentIns.localPosition = Vector3.one;
		
		btnList.Add(buttonNext);
		
		toShow = true;	
	}

    public override void Init(string param)
    {
        // Enum.Parse throws on a name outside BoosterContent; Start reads this field, so Init must
        // come first.
        boosterContent = (BoosterContent)System.Enum.Parse(typeof(BoosterContent), param);
    }
	
	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{
        if (buttonNext != null && buttonNext.ProcessInput(pressed, hold, released, ray))
        {
            // The popup is not despawned here; returning true marks the press as consumed.
            SceneManager.inst.LoadScene("LevelSelect", true, true);
            return true;
        }

        return false;
	}
}
