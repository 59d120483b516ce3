/*
 * Lazily created singleton holding a key-to-text dictionary for the current language, built from
 * the line children of the lang element in an XML resource or file. Translate and
 * TranslateRichText look keys up in it and fall back to the key itself, and AppendLanguageFile
 * merges extra files in. The constructor loads "en", so the first static lookup triggers that
 * load.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using RichText= System.Text.RegularExpressions;

public class TranslationHandler
{

    private static TranslationHandler activeHandler;
    public static TranslationHandler getInstance()
    {
        if(activeHandler == null)
        {
            activeHandler = new TranslationHandler();
        }
        return activeHandler;
    }
     private TranslationHandler()
    {
        SetLanguage("en");
    }
     public string language = string.Empty;
     internal Dictionary<string,string> dictionary = new Dictionary<string, string>();

     /// <summary>
     /// Selecting the current language again is skipped unless an outside file is given. Otherwise
     /// the dictionary is rebuilt: the language/&lt;lang&gt; resource is parsed first, and an
     /// outside file replaces it rather than adding to it.
     /// </summary>
     public void SetLanguage(string _lang_val, string outsideFile = null)
     {
        if(language == _lang_val && outsideFile == null)
        {
            return;
        }
        Debug.Log("Setting the language to " + _lang_val);
        language = _lang_val;
        dictionary = new Dictionary<string, string>();
        TextAsset textAsset = (TextAsset)Resources.Load("language/" + language,typeof(TextAsset));
        // A missing resource with no outside file leaves the dictionary empty, so every lookup
        // returns its key.
        var xmlDoc = textAsset == null ? null : XDocument.Parse(textAsset.text.ToString());
        if(outsideFile != null)
        {
            Debug.Log("Loading outside file " + outsideFile);
            xmlDoc = XDocument.Load(outsideFile);
        }
        if(xmlDoc != null)
        {
            XElement node = xmlDoc.Element("lang");
            Readlines(node);
        }
     }

     void Readlines(XElement baseNode)
     {
         IEnumerable<XElement> lines = baseNode.Descendants("line");

        foreach (XElement line in lines) 
        {
            try
            {
                // A duplicate key or a line without a key attribute throws inside the try; the
                // error is logged, and for duplicates the first value is kept.
                dictionary.Add(line.Attribute("key").Value,line.Value.ToString());
            }
            catch(System.Exception ex)
            {
                Debug.LogError("Failed to add " + line.Attribute("key") + " key to dictionary:" + ex.Message);
            }
        }
     }

     public void AppendLanguageFile(string fname, bool replaceExisting = false)
     {
        // Missing or unparsable files are ignored without logging.
        if(!System.IO.File.Exists(fname))
        {
            return;
        }
        XDocument doc = null;
        try{
            doc = XDocument.Load(fname);
        }
        catch(System.Exception)
        {
            doc = null;
        }
        if(doc != null)
        {
            XElement node = doc.Element("lang");
            var lines = node.Descendants("line");

            foreach (XElement line in lines) 
            {
                // Existing keys are overwritten only when replaceExisting is set; new keys are
                // always added.
                if(dictionary.ContainsKey(line.Attribute("key").Value))
                {
                    if(replaceExisting)dictionary[line.Attribute("key").Value] = line.Value.ToString();
                }
                else
                {
                    dictionary.Add(line.Attribute("key").Value,line.Value.ToString());
                }
            }
        }
     }
     public bool HasTranslation(string key)
     {
         return dictionary.ContainsKey(key);
     }


     public static string Translate(string key)
     {
         // An empty key returns empty, and an unknown key is returned unchanged, so untranslated
         // text shows as written.
         if(key.Length== 0)
         {
             return string.Empty;
         }
         if(getInstance().dictionary.ContainsKey(key))
         {
             return getInstance().dictionary[key].Replace("\\n","\n");
         }
         else
         {
             return key;
         }
     }

     public static string TranslateRichText(string key)
     {
         if(key.Length == 0)
         {
             return string.Empty;
         }
         if(getInstance().dictionary.ContainsKey(key))
         {
             string value = getInstance().dictionary[key].Replace("\\n","\n");
             // Converts [cRRGGBB]text[/c] to a rich-text color tag; for example, [cff0000]Hi[/c]
             // becomes <color=#ff0000>Hi</color>. Matching ignores case, the lazy .*? closes at
             // the nearest [/c], and since . skips newlines, a tag spanning lines is left as is.
             RichText.Regex tagRegex = new RichText.Regex(@"\[c([0-9a-fA-F]+)\](.*?)\[\/c]",RichText.RegexOptions.IgnoreCase);
             value = tagRegex.Replace(value,@"<color=#$1>$2</color>");

             return value;
         }
         else
         {
             return key;
         }
     }

}
