/*
 * Describes how levels split into chapters and chapters into maps, as XML attributes and lists,
 * plus the total level count and a coming-soon level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using JsonFx.Json;
using Pathfinding.Serialization.JsonFx;

public class ChapterData {
	public int levelCount = 0;
	public List<BorderLevel> borderLevelList;
	public List<MapLevel> mapLevelList;

	public int CommingSoonLevel;

	public ChapterData(){

	}

	public void DebugGenerateDefault(){
		borderLevelList = new List<BorderLevel>();
		// Default data has borders at levels 10 and 20, the second also needing 3 passports;
		// levelCount is then taken from the second border, giving 20.
		borderLevelList.Add(new BorderLevel(){ level = 10, lottoPercentage = "100,80,60", lottoTime = "7200,7200,7200"});
		borderLevelList.Add(new BorderLevel(){ level = 20, passportNeeded = true, requiredPassportNo = 3, lottoPercentage = "100,80,60", lottoTime = "7200,7200,7200"});
		levelCount = borderLevelList[1].level;
} }

public class BorderLevel {
	[XmlAttribute("level")]
	public int level;

	[XmlAttribute("passportNeeded")]
	public bool passportNeeded;

	[XmlAttribute("requiredPassportNo")]
	public int requiredPassportNo;

	[XmlAttribute("lottoPercentage")]
	public string lottoPercentage;

	[XmlAttribute("lottoTime")]
	public string lottoTime;
}

public class MapLevel {
	[XmlAttribute("mapNo")]
	public int mapNo;

	[XmlAttribute("lastChapterNo")]
	public int lastChapterNo;
}
