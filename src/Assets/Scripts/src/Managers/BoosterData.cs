using System.Collections.Generic;

public class BoosterUsageTypeDef
{
	public const int StartGame = 1;
	public const int InGame = 2;
	public const int Charm = 4;
}

public class Booster
{
	public BoosterTypeDef BoosterType;
	public int Cost;
	public int UsageType;
	public int AvailableAfterLevel;
	public string ServerBoosterName;
}

public class BoosterData
{
	public List<Booster> Boosters;
}

public class BoosterConfig
{
}
