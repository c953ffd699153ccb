/*
 * Maps one level to an ad loader field name and start page, stored as XML attributes.
 */
using System.Xml.Serialization;

public class AdsLoader {
	[XmlAttribute]
	public int level;
	
	[XmlAttribute]
	public string adsLoaderName;
	
	[XmlAttribute]
	public int pageNo;
	
	[XmlAttribute]
	public bool multiPage;	
}
