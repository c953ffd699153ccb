/*
 * Converts achievement definitions between XML and AbstractAchievement objects, and saves and
 * restores per-player progress. LoadAchievementFromApp builds the list from a definitions
 * document. LoadAchievementStatusData then reads the saved status file through
 * LoadAchievementEvenDataToDictionary and copies progress onto that list, matching by achievement
 * Id and event Id. SaveAchievementStatusData writes the progress back in the layout that loader
 * expects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

	public static class AchievementConversion {

		public const string ACHIEVEMENTSTATUS_FILEPATH =  "AchievementStatus.xml";
		
		public static List<AbstractAchievement> LoadAchievementFromApp(System.Xml.XmlDocument xml) {
			List<AbstractAchievement> achievementList = new List<AbstractAchievement>();
			// Takes the document's second top-level node, which is the root when an XML
			// declaration comes before it, and then that node's first child. Each child below that
			// is one achievement definition.
			XmlNode xmlNode = xml.ChildNodes[1].ChildNodes[0];
			System.Xml.XmlNodeList nodeList = xmlNode.ChildNodes;
			
			foreach ( System.Xml.XmlNode node in nodeList ) {
				AbstractAchievement achievement = ConvertXmlNodeToData(node);
				achievementList.Add( achievement );
			}
			return achievementList;
		}
		/// <summary>
		/// Merges saved progress into the given list in place and returns that same list.
		/// Achievements with no saved entry keep their defaults and are not re-evaluated. Matched
		/// ones copy the upload flag and each event's saved fields, and UpdateAchievementStatus
		/// then recomputes the achievement from the merged events.
		/// </summary>
		public static List<AbstractAchievement> LoadAchievementStatusData(List<AbstractAchievement> achievementList) {
			List<AbstractAchievement> achievementStatusList = new List<AbstractAchievement>();
			Dictionary<string, AbstractAchievement> achievementInfoDict = LoadAchievementEvenDataToDictionary();
			
			foreach(AbstractAchievement achievement in achievementList) {
				if( achievementInfoDict.ContainsKey(achievement.Id) ) {
					AbstractAchievement achievementValue = achievementInfoDict[ achievement.Id ];
					achievement.IsFinishUpdateToGoogleService = achievementValue.IsFinishUpdateToGoogleService;
					
					foreach(AchievementEventData currentEvent in achievement.AchievementEventList ) {
						
						// Events are matched on Id and the first hit wins. Saved events with no
						// definition are dropped, and definition events with no saved counterpart
						// keep their defaults.
						AchievementEventData updateEvent = achievementValue.AchievementEventList.FirstOrDefault( (AchievementEventData e)
							=> {
								return e.Id == currentEvent.Id;
							} 
						);
						
						if( updateEvent != null ) {
							currentEvent.CurrentPoint = updateEvent.CurrentPoint;
							currentEvent.IsSaveToGoogle = updateEvent.IsSaveToGoogle;
							currentEvent.SetIgnoreValue(updateEvent.GetIgnoreValueString() );
						}	
					}
					
					achievement.UpdateAchievementStatus();
				}
			}
			
			achievementStatusList = achievementList;
			
			
			return achievementStatusList;
		}
		
		/// <summary>
		/// Rebuilds the whole file on each call, so achievements left out of achievementList lose
		/// their saved progress. The root and each per-achievement child are both named
		/// AchievementStatus.
		/// </summary>
		public static void SaveAchievementStatusData(List<AbstractAchievement> achievementList) {
			System.Xml.XmlDocument document = new System.Xml.XmlDocument();
			document.LoadXml( "<AchievementStatus />" );
			
			XmlNode rootNode = document["AchievementStatus"];
			foreach( AbstractAchievement achievementStatus in achievementList ) {
				
				rootNode.AppendChild( ConvertAchievementStatusToXmlChild(achievementStatus, document) );
				
			}
			
			document.AppendChild( rootNode );
			// OuterXml of a document built from a bare element has no XML declaration, which lets
			// the loader take ChildNodes[0] as the root.
			XML.CreateUserXML(ACHIEVEMENTSTATUS_FILEPATH, document.OuterXml);
		}
		
		private static AbstractAchievement ConvertXmlNodeToData(XmlNode node) {
			
			AbstractAchievement achievement;
			
			// The type is read by position from the first child and lower-cased, so matching
			// ignores case. Every value, matched or not, yields a NormalAchievement.
			string achievementType = node.ChildNodes[0].InnerText.ToLowerInvariant();
			switch(achievementType) {
					case "normalachievement":
					achievement = new NormalAchievement();
					break;
					default:
					achievement = new NormalAchievement();
					break;
			}
			
			// If the Id, Name, Description or EventDataList element is missing, the indexer
			// returns null and this line throws NullReferenceException.
			achievement.Id = node["Id"].InnerText;
			achievement.AchievementName = node["Name"].InnerText;
			achievement.Description = node["Description"].InnerText;
			achievement.AchievementType = node.ChildNodes[0].InnerText.ToLowerInvariant();
			achievement.AchievementEventList = ConvertXmlNodeListToAchievementEventDataList(node["EventDataList"].ChildNodes);
			
			return achievement;
		}
		
		private static List<AchievementEventData> ConvertXmlNodeListToAchievementEventDataList( XmlNodeList nodeList ) {
			List<AchievementEventData> result = new List<AchievementEventData>();
			foreach(XmlNode node in nodeList) {
				result.Add( ConvertXmlNodeToAchievementEventData(node) );
			}
			return result;
		}
		
		private static AchievementEventData ConvertXmlNodeToAchievementEventData( XmlNode eventNode ) {
			
			AchievementEventData result = new AchievementEventData();
			// EventId and GoalPoint must be integer text, or Convert.ToInt32 throws
			// FormatException.
			result.Id = Convert.ToInt32( eventNode["EventId"].InnerText );
			result.Name = eventNode["EventName"].InnerText;
			result.EventDataType = AchievementEventDefinition.GetEventDataTypeByName(eventNode["EventType"].InnerText);
			if( eventNode["EventValue"].InnerText != string.Empty ) {
				result.SetEventValue( eventNode["EventValue"].InnerText );
			}
			
			result.GoalPoint = Convert.ToInt32( eventNode["GoalPoint"].InnerText );
			
			// Optional and defaults to false; when the element is present, its text must parse as
			// a boolean.
			if( eventNode["IsRejectDuplicateData"] == null) result.IsRejectDuplicateData = false;
			else result.IsRejectDuplicateData = Convert.ToBoolean( eventNode["IsRejectDuplicateData"].InnerText );
			
			
			// A missing IgnoreValue sets an empty ignore value, and an empty element sets nothing.
			// Non-empty text sets both the ignore value and the original ignore string, but status
			// loading later restores only the ignore value.
			if( eventNode["IgnoreValue"] == null) result.SetIgnoreValue(string.Empty);
			else if(eventNode["IgnoreValue"].InnerText != string.Empty ) {
				result.SetIgnoreValue(eventNode["IgnoreValue"].InnerText) ;
				result.SetOriginalIgnoreString(eventNode["IgnoreValue"].InnerText);
			}
			
			return result;
		}
		
		// Achievement Status
		
		private static XmlNode ConvertAchievementStatusToXmlChild(AbstractAchievement achievement, XmlDocument xmlDoc) {
			// Stores only mutable progress; names, descriptions and goals come back from the
			// definitions document on load.
			XmlNode result = xmlDoc.CreateElement("AchievementStatus");
			
			result.AppendChild(xmlDoc.CreateElement("Id")).InnerText = achievement.Id;
			result.AppendChild(xmlDoc.CreateElement("IsFinishUpdateToGoogleService")).InnerText = achievement.IsFinishUpdateToGoogleService.ToString();
			
			result.AppendChild( ConvertAchievementEventStatusToXmlChild(achievement.AchievementEventList, xmlDoc) );
			
			return result;
		}
		
		private static XmlNode ConvertAchievementEventStatusToXmlChild( List<AchievementEventData> eventList, XmlDocument xmlDoc) {
			
			XmlNode result = xmlDoc.CreateElement("EventStatus");
			foreach( AchievementEventData evt in eventList ) {
				
				XmlNode eventNode = result.AppendChild(xmlDoc.CreateElement("Event"));
				eventNode.AppendChild(xmlDoc.CreateElement("Id")).InnerText = evt.Id.ToString();
				eventNode.AppendChild(xmlDoc.CreateElement("CurrentPoint")).InnerText = evt.CurrentPoint.ToString();
				eventNode.AppendChild(xmlDoc.CreateElement("IsSaveToGoogle")).InnerText = evt.IsSaveToGoogle.ToString();
				eventNode.AppendChild(xmlDoc.CreateElement("IgnoreValue")).InnerText = evt.GetIgnoreValueString();
				result.AppendChild(eventNode);
			}
			
			return result;
		}
		
		/// <summary>
		/// Parses the status file into NormalAchievement objects keyed by Id, each holding only the
		/// saved fields. Element names must match the two writer methods above, and every event
		/// must have an IgnoreValue element.
		/// </summary>
		private static Dictionary<string, AbstractAchievement> LoadAchievementEvenDataToDictionary() {
			Dictionary<string, AbstractAchievement> achievementEventInfoDict = new Dictionary<string, AbstractAchievement>();
			
			string achievementStatusString = XML.LoadUserXML(ACHIEVEMENTSTATUS_FILEPATH);
			
			
			if(string.IsNullOrEmpty(achievementStatusString )) { /*if XML did not exist, return an empty dictionary*/
				return achievementEventInfoDict;
			}
			
			XmlDocument myXML = new XmlDocument();
			// With no resolver, external DTDs or entities named in the file are not fetched.
			myXML.XmlResolver = null;
			myXML.LoadXml(achievementStatusString);
			if(myXML != null)  {
				
				foreach (XmlNode nodeStatus in myXML.ChildNodes[0]) {
					AbstractAchievement achievement = new NormalAchievement();
					List<AchievementEventData> evntList = new List<AchievementEventData>();
					
					string id = nodeStatus["Id"].InnerText;
					bool isFinish = Convert.ToBoolean(nodeStatus["IsFinishUpdateToGoogleService"].InnerText);
					
					achievement.Id = id;
					achievement.IsFinishUpdateToGoogleService = isFinish;
					
					foreach(XmlNode  eventNode in nodeStatus["EventStatus"].ChildNodes ) {
						
						AchievementEventData evnt = new AchievementEventData();
						evnt.Id = Convert.ToInt32(eventNode["Id"].InnerText);
						evnt.CurrentPoint = Convert.ToInt32(eventNode["CurrentPoint"].InnerText);
						evnt.IsSaveToGoogle = Convert.ToBoolean(eventNode["IsSaveToGoogle"].InnerText);
						if(eventNode["IgnoreValue"].InnerText != string.Empty) {
							evnt.SetIgnoreValue(eventNode["IgnoreValue"].InnerText);
						}
						evntList.Add(evnt);
					}
					
					achievement.AchievementEventList = evntList;
					
					// When Ids repeat, the first entry is kept.
					if(!achievementEventInfoDict.ContainsKey(id))
						achievementEventInfoDict.Add(id, achievement);
				}  
			}
			
			return achievementEventInfoDict;
		}
	}
