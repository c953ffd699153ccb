/*
 * Keeps version settings (a target number, a group version, debug and load-all flags, and client
 * info) in two static copies: one read from user storage and one from the app bundle. Load reads
 * both and uses the bundle copy when the user copy is missing. It then refreshes that copy's
 * client info and shows the bundle's target and version on a DebugConsole object if one exists.
 * Save writes the user copy back to user storage, or a default object when no bundle copy was
 * loaded.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;


public class FileVersionData
{
    // Static data.
    [XmlIgnore]
    public static FileVersionData local;   // change less
    [XmlIgnore]
    public static FileVersionData asset;   // will update every apk installed.

    public int targetNo = 5;
    public int targetGroupVersion = 1;
    public bool debug = true;
    public bool loadAll = true;
    public ClientInfo clientInfo = new ClientInfo();

    public FileVersionData()
    {
    }

    public void UpdateClientInfo()
    {
        // Loaded client info is overwritten with fixed platform text and empty market, carrier and
        // locale.
        debug = Debug.isDebugBuild;
        this.clientInfo.platform = "Common";
        this.clientInfo.market = string.Empty;
        this.clientInfo.carrier = string.Empty;
        this.clientInfo.locale = string.Empty;
    }


    public static void Load()
    {
        local = LoadFromLocal();
        asset = LoadFromAsset();

        if (local == null) local = asset;

        // Throws when neither source yields data, since local is still null here.
        local.UpdateClientInfo();
        PrintDebug();
    }

    public static FileVersionData LoadFromLocal()
    {
        string XMLresult = string.Empty;
        XMLresult = XML.LoadUserXML("FileVersionData.xml");
        if (XMLresult != string.Empty)
        {
            // The as cast gives null when the content does not deserialize to a FileVersionData.
            return XML.DeserializeObject(XMLresult, "FileVersionData") as FileVersionData;
        }
        return null;
    }

    public static FileVersionData LoadFromAsset()
    {
        string XMLresult = string.Empty;
        XMLresult = XML.LoadAppBundleXML("FileVersionData.xml");
        if (XMLresult != string.Empty)
        {
            return XML.DeserializeObject(XMLresult, "FileVersionData") as FileVersionData;
        }
        return null;
    }

    public static void Save() 
    {
        // The choice depends on asset, not on local: with a bundle copy loaded, local is written,
        // otherwise a fresh default object.
        string xmlresult = asset != null ? XML.SerializeObject(local, "FileVersionData") : XML.SerializeObject(new FileVersionData(), "FileVersionData");
        XML.CreateUserXML("FileVersionData.xml", xmlresult);

        PrintDebug();
    }

    public static void PrintDebug()
    {
        if (asset == null) return;
        GameObject debugConsole = GameObject.Find("DebugConsole");
        if (debugConsole != null)
        {
            debugConsole.guiText.material.color = Color.black;
            debugConsole.guiText.text = "Target:" + asset.targetNo.ToString() + " Version:" + asset.targetGroupVersion.ToString();
        }
    }

    /// <summary>
    /// The field initializers are only defaults for new objects; UpdateClientInfo replaces them on
    /// the loaded copy.
    /// </summary>
    public class ClientInfo
    {
        public string platform = "iOS";
        public string market = "AppStore";
        public string carrier = "AIS";
        public string locale = "en-US";
    }
} // FileVersionData
