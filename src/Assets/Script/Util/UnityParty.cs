/// <summary>
/// The third parties that FlurryUtility's messages go between: their numbers are MessageDefinition's.
/// </summary>
public static class UnityParty
{
	public enum PartyKind
	{
		ADS = MessageDefinition.ADSVERTISMENT_UTILITY,
		FLURRY = MessageDefinition.FLURRY_UTILITY,
	}
}
