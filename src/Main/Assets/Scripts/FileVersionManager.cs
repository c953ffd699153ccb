/*
 * Deserializes a bundled XML file into T, passing T's type name as the root name. It returns
 * default(T), which is null for classes, when the loader gives an empty string.
 */
using System.Xml.Serialization;
using UnityEngine;

public class FileVersionManager : MonoBehaviour {

    public static T LoadXMLbyVersion<T>(string filename)
    {
        var XMLresult = string.Empty;
        XMLresult = XML.LoadAppBundleXML(filename);

        if (XMLresult != string.Empty)
        {
            object data = XML.DeserializeObject(XMLresult, typeof(T).ToString());

            return (T)data;
        }
        else
        {
            return default(T);
        }
    }


}
