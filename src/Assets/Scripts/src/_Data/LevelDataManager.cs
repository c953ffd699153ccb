/*
 * Holds chapter data and a cache of level data in static fields. Init must run first: it loads the
 * bundled chapter file, or in debug mode generates and saves chapter and level defaults, and it
 * creates the empty level cache. LoadLevel fills the cache on demand from the bundled file, then
 * from FileVersionManager. The chapter helpers map a level number to its chapter, border and map.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class LevelDataManager {
	static ChapterData chapterData = null;

	static bool forceReplace = false;
	
	static Dictionary<int, LevelData> levelDatas;
	
	public static void Init ()
	{
		if (Main.debugGenerateAllData)
		{
			// generate level data
            chapterData = new ChapterData();
            chapterData.DebugGenerateDefault();
			SaveChapter();

			levelDatas = new Dictionary<int, LevelData>();
			DebugGenerateDefault();
			Save();
		}
		else
		{
			string xmlAppBundle = XML.LoadAppBundleXML("LevelData/ChapterData.xml");
			if (!string.IsNullOrEmpty(xmlAppBundle))
			{
                chapterData = XML.DeserializeObject(xmlAppBundle, "ChapterData") as ChapterData;
			}
			
			if (forceReplace || chapterData == null)
			{
                chapterData = ResetChapterToDefault();
                SaveChapter();
			}

			levelDatas = new Dictionary<int, LevelData>();
		}
	}
	
	static void Save()
	{
		// Levels are numbered 1 through levelCount; with no chapter data levelCount is 0 and
		// nothing is saved.
		for (int i = 1; i <= levelCount; ++i)
		{
			SaveLevel(i);
		}
	}
	
	public static void SaveLevel(int id)
	{
		// The id must already be in levelDatas, or the dictionary indexer throws.
		string xml = XML.SerializeObject(levelDatas[id], "LevelData");
		
		XML.CreateUserXML("LevelData/Level" + id + ".xml", xml);
	}
	
	public static LevelData LoadLevel(int id)
	{
		if (levelDatas != null && levelDatas.ContainsKey(id))
		{
			LevelData levelData = levelDatas[id];
			if (levelData != null)
			{
				return levelData;
			}
		}
		
		// The bundled file wins over a versioned user file; the result is cached under the id read
		// from the file, not the requested one.
		string xml = XML.LoadAppBundleXML("LevelData/Level" + id + ".xml");
		if (xml != string.Empty)
		{
			LevelData levelData = XML.DeserializeObject(xml, "LevelData") as LevelData;
			if(levelData != null)
			{
				levelDatas.Add(levelData.id, levelData);
				return levelData;
			}
		}

		LevelData aLevelData = FileVersionManager.LoadXMLbyVersion<LevelData>("LevelData/Level" + id + ".xml");
		if(aLevelData != null)
		{
			levelDatas.Add(aLevelData.id, aLevelData);
			return aLevelData;
		}
		
		return null;
	}

	[XmlIgnore]
	public static int levelCount{
		get{
			return chapterData != null ? chapterData.levelCount : 0;
		}
	}
	
	public static void DebugGenerateDefault()
	{
		// Existing entries are kept as objects but overwritten with defaults.
		for(int i = 1; i <= levelCount; ++i)
		{
			if (!levelDatas.ContainsKey(i) || levelDatas[i] == null)
			{
				levelDatas[i] = new LevelData();
			}
			levelDatas[i].DebugGenerateDefault(i);
		}
	}
	
	public static LevelData ResetLevelToDefault(int id)
	{
		string xmlAppBundle = XML.LoadAppBundleXML("LevelData/Level" + id + ".xml");
		
		if (xmlAppBundle != string.Empty)
		{
			return XML.DeserializeObject(xmlAppBundle, "LevelData") as LevelData;
		}
		
		return null;
	}

	public static void SaveChapter(){
        string xml = XML.SerializeObject(chapterData, "ChapterData");
        
		XML.CreateUserXML("LevelData/ChapterData.xml", xml);
	}

	public static ChapterData LoadChapterData(){
		// The user copy wins over the bundled one; the result is returned but not stored in
		// chapterData.
		string xmlPatch = XML.LoadUserXML("LevelData/ChapterData.xml");
		if (xmlPatch == string.Empty) 
		{
			xmlPatch = XML.LoadAppBundleXML("LevelData/ChapterData.xml");
		}
		if (xmlPatch != string.Empty)
		{
			return XML.DeserializeObject(xmlPatch, "ChapterData") as ChapterData;
		}
		
		return null;
	}
	
	public static ChapterData ResetChapterToDefault(){
		string xmlAppBundle = XML.LoadAppBundleXML("LevelData/ChapterData.xml");
		
		if (xmlAppBundle != string.Empty)
		{
			return XML.DeserializeObject(xmlAppBundle, "ChapterData") as ChapterData;
		}
		
		return null;
	}
	
	public static int GetCurrentChapterNo(int currentLevelNo){
		if(chapterData != null)
		{
			// Numbers above 10000 carry the chapter in the remainder: 10003 gives chapter 3.
			if(currentLevelNo > 10000){
				return (currentLevelNo % 10000);
			}

			// With borders 10 and 20, level 7 or 10 gives chapter 1, level 15 gives 2, and level
			// 25, past every border, gives 3.
			int currentChapter = chapterData.borderLevelList.FindIndex(m => currentLevelNo <= m.level);

			if(currentChapter < 0){// over given border level number 
				return chapterData.borderLevelList.Count + 1;// next Chapter
			} else {
				return currentChapter + 1;// 0 base
			}
		} else {
			return -1;
		}
	}

	public static int ChapterCount {
		get {
			return chapterData != null ? chapterData.borderLevelList.Count : 0;
		}
	}

	public static BorderLevel GetChapterBorder(int currentLevelNo){
		// Above 10000, the remainder by 1000 minus 1 indexes the border list, so 10002 gives the
		// second border; otherwise the first border at or above the level, or null past the last
		// one.
		if(currentLevelNo > 10000){
			return chapterData != null ? chapterData.borderLevelList[(currentLevelNo % 1000) - 1] : null;
		} else {
			return chapterData != null ? chapterData.borderLevelList.Find(m => currentLevelNo <= m.level) : null;
		}
	}

	public static List<BorderLevel> GetBorderLevelList(){
		return chapterData.borderLevelList;
	}

	public static int GetCurrentLevelMap(int currentLevel){
		int currentChapter = GetCurrentChapterNo(currentLevel);
		
		// Chapter 0, as from level 20000, and chapters past every map fall back to the last map
		// with a positive number; with maps 1 (last chapter 3) and 2 (last chapter 6), chapter 4
		// gives map 2.
		if(currentChapter == 0){
			return chapterData.mapLevelList.FindLast(m => m.mapNo > 0).mapNo;
		} else {
			MapLevel currentMap = chapterData.mapLevelList.Find(m => currentChapter <= m.lastChapterNo);
			
			if(currentMap != null){
				return currentMap.mapNo;
			} else {
				return chapterData.mapLevelList.FindLast(m => m.mapNo > 0).mapNo;
			}
		}
	}

	public static int GetLastChapterByMapNo(int mapNo){
		// The map number must exist in the list, since Find returns null otherwise.
		return chapterData.mapLevelList.Find(m => m.mapNo == mapNo).lastChapterNo;
	}


	public static int GetCommingSoonLevel(){
		return chapterData.CommingSoonLevel;
	}
}
