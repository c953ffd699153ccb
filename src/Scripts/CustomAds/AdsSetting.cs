/*
 * Holds localization tags for one page of an ad loader, matched on adsLoaderName and pageNo.
 */
using System.Xml.Serialization;

public class AdsSetting {
	[XmlAttribute]
	public string adsLoaderName;
	
	[XmlAttribute]
	public int pageNo;
	
	[XmlAttribute]
	public string headerTag;
	
	[XmlAttribute]
	public string titleTag;
	
	[XmlAttribute]
	public string bodyTag;
}
