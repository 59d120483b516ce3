/*
 * Holds one lazily created key-to-text table loaded from XML language files, where a lang root
 * contains line elements that each have a key attribute. The table starts in English and can be
 * switched to another language or an external file. Further files can extend it, and static
 * lookups fall back to returning the key itself.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using TMPro;
using UnityEngine;

public class TranslationHandler {
    private static TranslationHandler activeHandler = null;
    internal Dictionary<string, string> dictionary = new Dictionary<string, string>();
    public string language = string.Empty;

    private TranslationHandler() {
        SetLanguage("en");
    }

    public static TranslationHandler getInstance() {
        if (activeHandler == null) {
            activeHandler = new TranslationHandler();
        }
        return activeHandler;
    }

    private static XDocument LoadXmlFile(string path) {
        XmlReaderSettings settings = new XmlReaderSettings();
        // DTDs are ignored and no resolver is set, so entities declared in a DTD are neither
        // resolved nor fetched.
        settings.DtdProcessing = DtdProcessing.Ignore;
        settings.XmlResolver = null;
        using (XmlReader reader = XmlReader.Create(path, settings)) {
            return XDocument.Load(reader);
        }
    }

    public void SetLanguage(string _lang_val, string outsideFile = null) {
        // Reloading the current language is skipped unless an external file is given.
        if (language == _lang_val && outsideFile == null) return;
        Debug.Log("Setting the language to " + _lang_val);
        language = _lang_val;
        dictionary = new Dictionary<string, string>();

        XDocument doc = null;

        TextAsset englishFile = Resources.Load<TextAsset>("language/" + language);

        if(englishFile != null) {
            doc = XDocument.Parse(englishFile.text);
        }

        // An external file replaces the bundled resource entirely instead of merging with it.
        if (outsideFile != null) {
            Debug.Log("Loading outside file " + outsideFile);
            doc = LoadXmlFile(outsideFile);
        }

        if (doc != null) {
            IEnumerable<XElement> lines = doc.Element("lang").Descendants("line");

            foreach (XElement l in lines) {
                // A duplicate key makes Add throw, which is logged, and the first value is kept. A
                // line without a key attribute is logged the same way.
                try {
                    dictionary.Add(l.Attribute("key").Value, l.Value.ToString());
                } catch (System.Exception e) {
                    Debug.LogError("Failed to add " + l.Attribute("key") + " key to dictionary:" + e.Message);
                }

            }
        }
    }

    public void AppendLanguageFile(string fname, bool replaceExisting = false) {
        // A missing or unparsable file leaves the table unchanged.
        if (System.IO.File.Exists(fname) == false)
            return;

        XDocument doc = null;
        try {
            doc = LoadXmlFile(fname);
        } catch(System.Exception) {
            doc = null;
        }

        if (doc != null)
        {
            IEnumerable<XElement> lines = doc.Element("lang").Descendants("line");


            foreach (XElement l in lines)
            {
                // Existing keys keep their value unless replaceExisting is set, while new keys are
                // always added.
                if (dictionary.ContainsKey(l.Attribute("key").Value) == true){
                    if(replaceExisting == true){
                        dictionary[l.Attribute("key").Value] = l.Value.ToString();
                    }
                    continue;
                }
                dictionary.Add(l.Attribute("key").Value, l.Value.ToString());
            }
        }
    }


    public static string Translate(string key) {
        if(key.Length == 0) return string.Empty;
        if (getInstance().dictionary.ContainsKey(key)) {

            //replace new lines
            return getInstance().dictionary[key].Replace("\\n", "\n");
        } else {
            // Unknown keys come back unchanged, so untranslated text still displays.
            return key;
        }

    }

    public static string TranslateRichText(string key) {
        if (key.Length == 0) return string.Empty;
        if (!getInstance().dictionary.ContainsKey(key)) return key;

        string translated = getInstance().dictionary[key].Replace("\\n", "\n");
        //turn [cRRGGBB]text[/c] into color tags
        return Regex.Replace(translated, "\\[c([0-9a-fA-F]+)\\](.*?)\\[\\/c]", "<color=#$1>$2</color>", RegexOptions.IgnoreCase);
    }
}
