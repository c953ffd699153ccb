/*
 * Static XML helpers that find and read game data files on each platform. Web-player builds first
 * run the LoadXMLDataFromWeb coroutine, which downloads a file and caches its text in XMLRawData;
 * the LoadAppBundleXml* methods then parse from that cache, while iOS, Android and the editor read
 * bundled files directly. Other methods read and write user and external files in per-platform
 * folders, and convert objects to and from XML with XmlSerializer. Branch order matters, because
 * iPhone and Android are tested before the editor or catch-all cases.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;


public class XML
{
	// only PROD url.
	private const string URLPath = "https://assets.game-backend.example/juicecubes/"; 
	private static string _appName = string.Empty;
	private static bool isDownloading = false;
	/// <summary>
	/// Maps a file name to its downloaded text; an empty string marks a download that has started
	/// but has not yet produced text.
	/// </summary>
	private static Dictionary<string,string> XMLRawData = new Dictionary<string, string>();
	
	public static void SetAppName(string appName)
	{
		_appName = appName;
	}

	public static bool IsDownloading {
		get {
			// True while any entry is still empty, so an entry whose download never returns text
			// keeps this true; the setter discards its value.
			foreach(KeyValuePair<string,string> kpv in XMLRawData)
			{
				if (kpv.Value == string.Empty)
				{
					return true;
				}
			}
			return false;
		}
		set {
		}
	}

	public static IEnumerator LoadXMLDataFromWeb(string filename, string url = "")
	{
		string xmlString = string.Empty;
		
		// --------- Load from StreamingAssets folder & fallback to server url
		if( Application.isEditor ) {
			string filePath = string.Empty; 
			filePath = Application.streamingAssetsPath + "/" + filename;
			
            if (File.Exists(filePath))
            {
                StreamReader r = File.OpenText(filePath);
                if (r != null) {
                    string data = r.ReadToEnd();
                    r.Close();
					xmlString = data;
                }
            }
		}
		else
		{
			// Dots are removed and the first three digits kept, so "1.2.3" gives "123" and
			// "1.10.2" gives "110"; fewer than three digits makes Substring throw.
			string VersionNumber = GameConfig.currentVersion.Replace(".",string.Empty).Substring(0,3);
			
			if (XMLRawData == null)
			{
				XMLRawData = new Dictionary<string, string>();
			}
			if (url == string.Empty)
			{
				// Removing the player's file name from its absolute URL leaves the folder it was
				// served from; if that is empty, the fixed base address is used.
				string baseurl = (Application.absoluteURL.Replace(Application.srcValue,string.Empty));
				if (baseurl != string.Empty)
				{
					url = Application.absoluteURL.Replace(Application.srcValue,string.Empty) + "StreamingAssets" + VersionNumber + "/";
				}
				else
				{
					url = URLPath + "StreamingAssets" + VersionNumber + "/";
				}
			}
			// The empty placeholder makes IsDownloading true, and Add throws if the same file name
			// is requested twice.
			XMLRawData.Add(filename,string.Empty);
			int count = 0;
			// count starts at 0 and the loop runs while count <= 10, so at most 11 attempts are
			// made.
			while (xmlString == string.Empty && count <= 10)
			{
	            WWW www = new WWW (url + filename);
				while (!www.isDone)
				{
					yield return new WaitForSeconds(0.1f);
				}
				yield return www;

	            // Non-empty text ends the loop; an error, or an empty body with no error, counts
	            // as a failed attempt.
	            if (www.data != string.Empty) {
					xmlString = www.data;
					www.Dispose();
	            }
	            else if (www.error != null)
				{
					Utils.LogError("Error on :" +url + filename +
					              " Detail :" + www.error);
					Utils.Log("Retry downloading");
	                count ++;
	            }
	            else count ++;
	        }		
		}
		// Only non-empty text replaces the placeholder; if every retry fails, the entry stays
		// empty.
		if (xmlString != string.Empty)
		{
			XMLRawData[filename] = xmlString;
		}	
		yield break;			
	}
	
	public static string UTF8ByteArrayToString(byte[] characters) {            
		UTF8Encoding encoding = new UTF8Encoding();
		string constructedString = encoding.GetString(characters);
		return (constructedString);
	}

	public static byte[] StringToUTF8ByteArray(string xmlString) {
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] byteArray = encoding.GetBytes(xmlString);
		return byteArray;
	}
	
	public static string SerializeObject(object pObject) {
		string XmlizedString = null;
		// The serializer is built from the runtime type of pObject, so a null argument throws
		// here.
		XmlSerializer xs = new XmlSerializer(pObject.GetType());
		MemoryStream memoryStream = new MemoryStream();
		StreamWriter xmlTextWriter = new StreamWriter(memoryStream, Encoding.UTF8);
		xs.Serialize(xmlTextWriter, pObject);
		XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
		return XmlizedString;
	}

	public static string SerializeObject(object pObject, string typeName) {
		// Type.GetType returns null for a name it cannot resolve, and XmlSerializer then throws;
		// types outside the calling assembly and mscorlib need an assembly-qualified name.
		System.Type pType = System.Type.GetType(typeName);
		
	    string XmlizedString = null;
	    MemoryStream m = new MemoryStream();
	    XmlSerializer xs = new XmlSerializer(pType);
	    XmlTextWriter xtw = new XmlTextWriter(m, Encoding.UTF8);
	    xs.Serialize(xtw, pObject);
	    m = (MemoryStream)xtw.BaseStream;
	    XmlizedString = UTF8ByteArrayToString(m.ToArray());
	    return XmlizedString;
	}

	public static object DeserializeObject(string pXmlString,string myType) {
		
		System.Type pType = System.Type.GetType(myType);

		// Errors in building the serializer escape, but any failure while parsing the text returns
		// null.
		XmlSerializer xs = new XmlSerializer(pType);
		MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlString));
		try{
			return xs.Deserialize(memoryStream);
		}catch{
			return null;
		}
	}
	
	public static T DeserializeObject<T>(string pXmlString)
	{
		
		XmlSerializer xs = new XmlSerializer(typeof(T));
		MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlString));
		try{
			// A failed parse returns default(T), which is null for reference types.
			return (T)xs.Deserialize(memoryStream);
		}catch{
			return default(T);
		}
	}

	public static void CreateUserXML(string fileName, string data)
	{
		// iOS writes nothing. Android writes under persistentDataPath, and the editor writes to a
		// Documents subfolder beside the project folder; any other platform writes nothing.
		if( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			return;
		}
		else if( Application.platform == RuntimePlatform.Android )
		{

			StreamWriter w; 
			FileInfo fileInfo = new FileInfo(Application.persistentDataPath + "/" + fileName);
			// A missing file gets its folder created, and an existing file is deleted before
			// CreateText writes fresh content.
			if( !fileInfo.Exists ) {
				fileInfo.Directory.Create(); // To make sure we have a Documents directory!
			}
			else {
				fileInfo.Delete();
			}
			w = fileInfo.CreateText( );
			w.Write(data);
			w.Close();
		}
		else if( Application.isEditor )
		{
			StreamWriter w; 				
			FileInfo fileInfo = new FileInfo(Application.dataPath + "/../../Documents/FruitCrush/" + fileName);
			if( !fileInfo.Exists ) {
				fileInfo.Directory.Create(); // To make sure we have a Documents directory!
			}
			else {
				fileInfo.Delete();
			}
			w = fileInfo.CreateText( );
			w.Write(data);
			w.Close();
		}
	}
	
	public static void DeleteUserXML(string fileName)
	{
		// Uses the same locations as CreateUserXML; a missing file is ignored, and iOS does
		// nothing.
		if( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			return;
		}
		else if( Application.platform == RuntimePlatform.Android )
		{
			FileInfo fileInfo = new FileInfo(Application.persistentDataPath + "/" + fileName);
			if( fileInfo.Exists ) {
				fileInfo.Delete();
			}
		}
		else if( Application.isEditor )
		{
			FileInfo fileInfo = new FileInfo(Application.dataPath + "/../../Documents/FruitCrush/" + fileName);
			if( fileInfo.Exists ) {
				fileInfo.Delete();
			}
		}
	}
	
	// From the given asset filename, locate the apps external space writable folder, load the file and return the string found within (empty string if can't found)
	public static string LoadUserXML(string fileName)
	{
		string filePath = string.Empty;
		// iOS reads from a subfolder of persistentDataPath, and the final else uses the editor
		// path for every remaining platform.
		if( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			filePath = Application.persistentDataPath + "/FruitCrush/" + fileName;
            return _ReadStream(filePath);
		}
		else if( Application.platform == RuntimePlatform.Android )
		{
			filePath = Application.persistentDataPath + "/" + fileName;
			FileInfo fileInfo = new FileInfo(Application.persistentDataPath + "/" + fileName);
			if( fileInfo.Exists ) {
	            StreamReader r = File.OpenText(filePath);
	            if (r != null) {
	                string data = r.ReadToEnd();
	                r.Close();
					return data;
	            }
			}
			else {
				return string.Empty;
			}
		}
		else
		{
			filePath = Application.dataPath + "/../../Documents/FruitCrush/" + fileName;
            return _ReadStream(filePath);
		}
		return string.Empty;
	}
		
	// From the given asset filename, locate the apps writable space, load the file and return the string found within (empty string if can't found)
	public static string LoadAppBundleXML(string fileName)
	{
		string filePath = string.Empty;
		if( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			filePath = Application.dataPath + "/Raw/" + fileName;
            if (File.Exists(filePath))
            {
                StreamReader r = File.OpenText(filePath);
                if (r != null) {
                    string data = r.ReadToEnd();
                    r.Close();
                    return data;
                }
            }
		}
		else if( Application.platform == RuntimePlatform.Android )
		{
			// Android bundle files sit inside the APK and are reached through a jar:file URL that
			// WWW can read; the empty loop blocks the calling thread until the load finishes.
			filePath = "jar:file://" + Application.dataPath + "!/assets/" + fileName;  
			
			WWW requeteTemp = new WWW( filePath );
			while( !requeteTemp.isDone ){
			}
			string something = requeteTemp.text;
			
			
			System.GC.Collect(); 
        	return something; 

        }
		else if( Application.isEditor )
		{
			filePath = Application.streamingAssetsPath + "/" + fileName;
            if (File.Exists(filePath))
            {
                StreamReader r = File.OpenText(filePath);
                if (r != null) {
                    string data = r.ReadToEnd();
                    r.Close();
                    return data;
                }
            }
		}
		return string.Empty;
    }


    // Reads the string from disk, not from a Unity asset folder
    private static string _ReadStream( string filePath )
    {
        // Returns an empty string, not null, when the file is absent.
        if (File.Exists(filePath))
        {
            StreamReader r = File.OpenText(filePath);
            if (r != null) {
                string data = r.ReadToEnd();
                r.Close();
                return data;
            }
        }
        return string.Empty;
    }

    
    public static XmlElement LoadAppBundleXmlElement(string fileName)
    {
		string filePath;
		if( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			filePath = Application.dataPath + "/Raw/" + fileName;
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.Load(filePath);
			return xmldoc.DocumentElement;
		}
		else if( Application.platform == RuntimePlatform.Android )
		{
			filePath = "jar:file://" + Application.dataPath + "!/assets/" + fileName;  
			WWW requeteTemp = new WWW( filePath );
			while( !requeteTemp.isDone ){
			}
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.LoadXml(requeteTemp.text);
			requeteTemp.Dispose();
			System.GC.Collect(); 
        	return xmldoc.DocumentElement; 

        }
		else if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
		{
			// Parses the text cached by LoadXMLDataFromWeb and returns null if the file was never
			// requested; an entry still empty while its download is pending makes LoadXml throw.
			if (XMLRawData.ContainsKey(fileName))
			{
				XmlDocument xmldoc = new XmlDocument();
				// A null XmlResolver stops the parser from fetching external resources, such as
				// DTDs, referenced by the downloaded text.
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml(XMLRawData[fileName]);
				return xmldoc.DocumentElement; 
			}
		}
		else
		{
			// This catch-all branch includes the editor; it loads from StreamingAssets and throws
			// if the file is missing.
			filePath = Application.streamingAssetsPath + "/" + fileName;
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.Load(filePath);
			return xmldoc.DocumentElement;
		}
		return null;
    }

    public static XmlDocument LoadAppBundleXmlDocument(string fileName)
    {
		string filePath;
		if( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			filePath = Application.dataPath + "/Raw/" + fileName;
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.Load(filePath);
			return xmldoc;
		}
		else if( Application.platform == RuntimePlatform.Android )
		{
			filePath = "jar:file://" + Application.dataPath + "!/assets/" + fileName;  
			WWW requeteTemp = new WWW( filePath );
			while( !requeteTemp.isDone ){
			}
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.LoadXml(requeteTemp.text);
			requeteTemp.Dispose();
			System.GC.Collect(); 
        	return xmldoc; 

        }
		else if( Application.isEditor )
		{
			filePath = Application.streamingAssetsPath + "/" + fileName;
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.Load(filePath);
			return xmldoc;
		}
		else
		{
			// The editor is handled above, so this cache branch serves every other platform and
			// returns null for a file that is not cached.
			if (XMLRawData.ContainsKey(fileName))
			{
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml(XMLRawData[fileName]);
				return xmldoc;
			}
		}
		return null;
    }
	
	public static XmlDocument LoadAssetCacheXmlDocument(string fileName)
	{
		string xmlText = MilenorAssetsUtility.LoadXmlText(fileName);
		Debug.Log("Load cache asset data : "+fileName+" : "+xmlText); 
		// Empty cached text returns null instead of causing a parse error.
		if (xmlText != string.Empty)
		{
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
			xmldoc.LoadXml(xmlText);
			return xmldoc;
		}
		else
		{
			return null;
		}
	}

	public static void CreateExternalXmlDocument(string fileName, string data)
	{
		if( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			return;
		}
		else if( Application.platform == RuntimePlatform.WindowsEditor )
		{
			StreamWriter w; 				
			// Windows editor only: the folder sits in the directory two levels above the project
			// folder.
			FileInfo fileInfo = new FileInfo(Application.dataPath + "/../../../JuiceCubes/" + fileName);
			if( !fileInfo.Exists ) {
				fileInfo.Directory.Create(); // To make sure we have a Documents directory!
			}
			else {
				fileInfo.Delete();
			}
			w = fileInfo.CreateText( );
			w.Write(data);
			w.Close();
		}		
		else if( Application.platform == RuntimePlatform.Android )
		{
			StreamWriter w; 
			string localpath = Application.persistentDataPath + "/";
			// Appends ../ until the parent reported for the path is named Android, or until the
			// path no longer exists; the target folder then sits beside that folder.
			while (Directory.Exists(localpath) && Directory.GetParent(localpath).Name != "Android")
			{
				localpath += "../";
			}
			localpath = Directory.GetParent(localpath).FullName + "/../JuiceCubes/";
			FileInfo fileInfo = new FileInfo(localpath + fileName);
			Debug.LogWarning ("XML.CreateExternalXmlDocument AT:"+fileInfo.FullName);
			if( !fileInfo.Exists ) {
				fileInfo.Directory.Create(); // To make sure we have a Documents directory!
			}
			else {
				fileInfo.Delete();
			}
			w = fileInfo.CreateText( );
			w.Write(data);
			w.Close();
		}
	}
	
	public static XmlDocument LoadExternalXmlDocument(string fileName)
	{
		if( Application.platform == RuntimePlatform.WindowsEditor )
		{
			// Reads from the same folder that CreateExternalXmlDocument writes to in the Windows
			// editor, and returns null if the file is absent.
			FileInfo fileInfo = new FileInfo(Application.dataPath + "/../../../JuiceCubes/" + fileName);
			if ( fileInfo.Exists ) {
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml(fileInfo.OpenText().ReadToEnd());
				return xmldoc;
			}
			else
			{
				return null;
			}
		}		
		else if( Application.platform == RuntimePlatform.Android )
		{
			string localpath = Application.persistentDataPath + "/";
			// Uses the same upward search as CreateExternalXmlDocument, so both resolve to the
			// same external folder.
			while (Directory.Exists(localpath) && Directory.GetParent(localpath).Name != "Android")
			{
				localpath += "../";
			}
			localpath = Directory.GetParent(localpath).FullName + "/../JuiceCubes/";
			FileInfo fileInfo = new FileInfo(localpath + fileName);
			Debug.LogWarning ("XML.CreateExternalXmlDocument AT:"+fileInfo.FullName);
			if( fileInfo.Exists ) {
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml(fileInfo.OpenText().ReadToEnd());
				return xmldoc;
			}
			else
			{
				return null;
			}
		}
		// Every other platform has no external folder and gets null.
		return null;
	}
	public IEnumerator RequestAndroidFile( WWW requeteTemp ) {
		// Yielding the WWW makes a coroutine that starts this method wait until the download
		// finishes.
		yield return requeteTemp;
	}
}
