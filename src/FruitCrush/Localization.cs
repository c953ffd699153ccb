/*
 * Loads the text resources for a language from an XML file named by a culture code and keeps them,
 * with a matching CultureInfo, in static fields that the rest of the game reads. Init picks the
 * code, loads the resources and builds the culture; SaveResource writes a resource set to the same
 * relative path and makes it current. setLocalizeText writes one string to a node's tk2d label and
 * to its Korean label with a shadow, and shows whichever label fits the current code and the text.
 * Two reflection-based generators can dump resource fields or their characters to text files when
 * their flags are set.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

public class Localization {
	
	/// <summary>
	/// Current resource set, replaced by Init or SaveResource.
	/// </summary>
	public static LocalizationResources res;
	public static CultureInfo ci;
	/// <summary>
	/// Code of the loaded language; Init sets it to the requested code on success, or to "en-US"
	/// when loading fails.
	/// </summary>
	public static string code = "default";
	public static bool forceCopy;

	#region Document generator
	private static bool toGenerateCS = false;
	private static bool toExtractAlphabet = false;
	#endregion
	
	/// <summary>
	/// Passing "default" maps the system language through GetDefaultLanguageCode; for example,
	/// Korean gives "ko". A missing file leaves res as an empty LocalizationResources, so callers
	/// still get an object.
	/// </summary>
	public static void Init(string code = "en-us"){
		
		if(code == "default"){
			Debug.Log("Language " + Application.systemLanguage);
			code = GetDefaultLanguageCode(Application.systemLanguage.ToString());
		}		
	
		res = FileVersionManager.LoadXMLbyVersion<LocalizationResources>("LocalizationResources/" + code + ".xml");
		if(res != null){
			Localization.code = code;
			
			#region Document generator (Only for reserarch)
			// Both generators return at once unless their private flags are switched to true.
			GenerateCS();
			ExtractAlphabet();
			#endregion
		}else{
			res = new LocalizationResources();
			Localization.code = "en-US";
		}
        if (!Application.isWebPlayer)
        {
            // Web player builds use the constructor instead of CreateSpecificCulture; both receive
            // the local code, which is the requested or mapped code.
            ci = CultureInfo.CreateSpecificCulture(code);
        }
        else
        {
            ci = new CultureInfo(code);
        }

	}
	
	/// <summary>
	/// A null resource set is replaced by an empty one, so an empty default file is written and
	/// becomes current.
	/// </summary>
	public static void SaveResource(string code = "en-US", LocalizationResources r=null){
		if(r==null) r = new LocalizationResources();
		string xmlData = XML.SerializeObject(r, "LocalizationResources");
		XML.CreateUserXML("LocalizationResources/" + code + ".xml", xmlData);
		res = r;
	}
	
	
	/// <summary>
	/// Matching ignores case, and any language not listed falls back to "en-US".
	/// </summary>
	private static string GetDefaultLanguageCode(string defaultLanguage){
		switch(defaultLanguage.ToLower()){
			case "english":
				return "en-US";
			case "french":
				return "fr-FR";
			case "spanish":
				return "es-ES";
			case "italian":
				return "it-IT";
			case "german":
				return "de-DE";
			case "korean":
				return "ko";
			default:
				return "en-US";
		}
	}
	
	#region Document generator (Only for reserarch)
	/// <summary>
	/// Writes a C# declaration for each public field of res, pairing values and names by position.
	/// String arrays become array initializers, and every other value is written through ToString
	/// as a string field.
	/// </summary>
	private static void GenerateCS(){
       if (toGenerateCS)
       {
            //Get localize instance value as List
            List<object> localizeValueList = res.GetType().GetFields().Select(field => field.GetValue(res)).ToList();
            //Get localize instance fields as List
            List<string> localizeFieldsList = typeof(LocalizationResources).GetFields().Select(field => field.Name).ToList();
            string cSString = string.Empty;
            for (int i = 0; i < localizeValueList.Count(); i++)
            {
                var fieldType = localizeValueList[i].GetType();
                if (fieldType.IsArray && typeof(string).IsAssignableFrom(fieldType.GetElementType()))
                {
                    //variable declare
                    cSString += "public string[] " + localizeFieldsList[i] + " = {";
                    int j = 1;
                    foreach (string s in (string[])localizeValueList[i])
                    {
                        //if last item
                        if (j == ((string[])localizeValueList[i]).Length)
                        {
                            cSString += "\"" + s + "\"};\r\n";
                        }
                        else {
                            cSString += "\"" + s + "\",";
                            j++;
                        }
                    }
                }
                else {
                    cSString += "public string " + localizeFieldsList[i] + " = \"" + localizeValueList[i] + "\";\r\n";
                }
            }

            StringBuilder io_builder_result = new StringBuilder();
            io_builder_result.Append(cSString);
            using (StreamWriter streamWriter = new StreamWriter(Application.dataPath + "/../../Documents/FruitCrush/localization.txt"))
            {
                streamWriter.Write(io_builder_result.ToString());
            }
        }
	}
	
	/// <summary>
	/// Collects every distinct character in the resource values in first-seen order; for example,
	/// "aba" then "bc" gives "abc". The result goes to a file named after the current code.
	/// </summary>
	private static void ExtractAlphabet(){
       if (toExtractAlphabet)
       {
            //Get localize instance value as List
            List<object> localizeValueList = res.GetType().GetFields().Select(field => field.GetValue(res)).ToList();
            //Get localize instance fields as List
            List<string> localizeFieldsList = typeof(LocalizationResources).GetFields().Select(field => field.Name).ToList();
            string cSString = string.Empty;
            for (int i = 0; i < localizeValueList.Count(); i++)
            {
                var fieldType = localizeValueList[i].GetType();
                if (fieldType.IsArray && typeof(string).IsAssignableFrom(fieldType.GetElementType()))
                {
                    foreach (string s in (string[])localizeValueList[i])
                    {
                        foreach (char c in s.ToCharArray())
                        {
                            if (cSString.IndexOf(c) == -1)
                            {
                                cSString += c;
                            }
                        }
                    }
                }
                else
                {
                    foreach (char c in localizeValueList[i].ToString().ToCharArray())
                    {
                        if (cSString.IndexOf(c) == -1)
                        {
                            cSString += c;
                        }
                    }

                }
            }


            StringBuilder io_builder_result = new StringBuilder();
            io_builder_result.Append(cSString);
            using (StreamWriter streamWriter = new StreamWriter(Application.dataPath + "/../../Documents/FruitCrush/alphabet_" + code + ".txt"))
            {
                streamWriter.Write(io_builder_result.ToString());
            }
        }
	}
	#endregion
	
	private static bool IsKorean(string text)
	{
	    // Looks for a character in the Unicode Hangul syllables block, U+AC00 to U+D7A3.
	    return text.Any(c => c >= 0xAC00 && c <= 0xD7A3);
	}
	
	/// <summary>
	/// Expects a child named type holding a tk2dTextMesh, and a child named type + "_kr" with its
	/// own "shadow" child, both holding TextMesh.
	/// </summary>
	public static void setLocalizeText(Transform node, string type, string localizeText){
		tk2dTextMesh monoText = node.FindChild(type).gameObject.GetComponent<tk2dTextMesh>();
		TextMesh koText = node.FindChild(type + "_kr").gameObject.GetComponent<TextMesh>();
		TextMesh shadowText = node.FindChild(type + "_kr").FindChild("shadow").gameObject.GetComponent<TextMesh>();
		
		shadowText.text = koText.text = monoText.text = localizeText;
		// Commit applies the new text to the tk2d mesh.
		monoText.Commit();
		
		// The Korean labels show only when the code is "ko" and the text has a Hangul syllable, so
		// code "ko" with the text "OK" keeps the tk2d label visible.
		if(code == "ko" && IsKorean(localizeText)){
			monoText.renderer.enabled = false;
			koText.renderer.enabled = shadowText.renderer.enabled = true;
		}else{
			monoText.renderer.enabled = true;
			koText.renderer.enabled = shadowText.renderer.enabled = false;
		}
		
		// The toggle sequence leaves both Korean objects active.
		koText.gameObject.SetActive(true);
		shadowText.gameObject.SetActive(true);
		
		koText.gameObject.SetActive(false);
		shadowText.gameObject.SetActive(false);
		
		koText.gameObject.SetActive(true);
		shadowText.gameObject.SetActive(true);
	}
	
}
