/*
 * Serializable containers for reward entries: RewardData holds the list, and each Reward stores
 * its type, action, level and value as XML attributes instead of child elements.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class RewardData
{
    public List<Reward> RewardList;

    public RewardData() { }
}

[Serializable]
public class Reward
{
    [System.Xml.Serialization.XmlAttribute]
    public RewardTypeSet.RewardType RewardType;
    [System.Xml.Serialization.XmlAttribute]
    public RewardTypeSet.ActionType ActionType;
    [System.Xml.Serialization.XmlAttribute]
    public int Level;
    [System.Xml.Serialization.XmlAttribute]
    public int Value;

    public Reward() { }

}
