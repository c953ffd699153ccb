/*
 * Strips every bracket from a tag, so [NAME] becomes NAME. It then reads the public field of that
 * name from Localization.res by reflection and returns its text. Any failure is logged and yields
 * an empty string, as does a null res.
 */
using System.Security;
using System;

// Add new text tags here e.g. Name -> [NAME], Output -> [OUT]
public static class XmlTaglocalization
{

    public static string GetLocalizationTextFromTag(string tagName)
    {
        string ret = string.Empty;

        tagName = tagName.Replace("[", string.Empty).Replace("]", string.Empty);
        if (Localization.res != null)
        {
            try
            {

                ret = Localization.res.GetType().GetField(tagName).GetValue(Localization.res).ToString();
            }
            catch
            {
                UnityEngine.Debug.Log("Cannot Find variable:[" + tagName + "] in Localization");
            }
        }

        return ret;
    }
}
