/*
 * Downloads a spreadsheet as CSV, turns it into lists of strings keyed by their first cell, fills
 * missing cells through GoogleTranslate and writes localisation files. Start launches the download
 * coroutine, which stores the parsed grid in texts; OnGUI then shows a Parse button until data is
 * filled, and Write and Translate buttons afterwards. The "key" entry holds string ids and each
 * other entry one language's values at the same indices. Translate sets a flag that the next
 * Update consumes, starting a request for each cell holding "null".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class TextConverter : MonoBehaviour 
{

    GoogleTranslate translate;

    string[,] texts;
    bool istranslate = false;
    private string urlCSV = "https://docs.google.com/spreadsheets/d/SPREADSHEET_ID/export?format=csv&id=SPREADSHEET_ID&gid=SHEET_GID";

	/// <summary>
	/// Filled once by Parse, then edited in place by Update and by the GoogleTranslate coroutines,
	/// which write into these same lists.
	/// </summary>
	Dictionary<string, List<string>> data = new Dictionary<string, List<string>>();
	/// <summary>
	/// texts stays null until the download finishes and is parsed, and OnGUI draws nothing until
	/// then.
	/// </summary>
	IEnumerator csvDownload()
    {

        WWW www = new WWW(urlCSV);
        if (www != null)
        {
            Log.Simple("loaded: " + www.progress.ToString());
        }
        yield return www;
        Log.Simple("Start loaded done");
        Log.Simple("Start parse");
        texts = CSVReader.SplitCsvGrid(www.text);
        Log.Simple("Start parse done");
    }
	
	public void Start()
	{
        Log.Simple("Start loaded language");
        StartCoroutine(csvDownload());

        // Created right after the download starts, long before any translation can be requested,
        // since that needs parsed data.
        translate = new GoogleTranslate();
    }

    /// <summary>
    /// Maps screen fractions to pixels using width-1 and height-1; e.g. on 1920x1080, (0.1, 0.1,
    /// 0.1, 0.1) gives x 191.9, y 107.9 and a 191.9 by 107.9 size.
    /// </summary>
    public static UnityEngine.Rect ScreenRect(float left, float top, float width, float height)
    {
        float x = Screen.width - 1;
        float y = Screen.height - 1;
        return new UnityEngine.Rect(x * left, y * top, x * width, y * height);
    }

    void OnGUI() 
    {
        if (texts == null)
            return;
        // Parse is offered only while data is empty, so it runs once per session.
        if(data.Count == 0)
        {
            if (GUI.Button(ScreenRect(0.1f, 0.1f, 0.1f, 0.1f), "Parse texts"))
            {
                // The outer loop is over the second index: col 0 creates an empty list per key,
                // later passes append texts[row, col]. GetUpperBound gives the last index and <
                // stops before it, so a 5 by 4 grid yields four keys with two values each.
                for (int col = 0; col < texts.GetUpperBound(1); col++)
                {
                    for (int row = 0; row < texts.GetUpperBound(0); row++)
                    {
                        // Null or empty first cells all share the key "empty"; keys are lowercased
                        // and written back into texts. Repeated keys share one list, with their
                        // values interleaved column by column.
                        var key = texts[row, 0];
                        if (key == null || key.Length == 0)
                            key = "empty";
                        key = key.ToLower();
                        texts[row, 0] = key;
                        if (col == 0)
                            data[key] = new List<string>();
                        else
                        {
                            var value = texts[row, col];
                            // Empty cells become "empty", which both writers skip.
                            if (value == null || value.Length == 0)
                                value = "empty";
                            data[key].Add(value);
                        }
                    }
                }
            }
        }
        else
        {
            if (GUI.Button(ScreenRect(0.2f, 0.1f, 0.1f, 0.1f), "Write texts"))
            {
                // One line per id: the id, then a tab-separated value from each entry not named
                // "empty" or "key", with a name longer than one character, and whose value is not
                // "empty" or "translate".
                if(data.ContainsKey("key"))
                {
                    string keystr = string.Empty;
                    for (int i = 0; i < data["key"].Count; i++)
                    {
                        var key = data["key"][i].ToLower();
                        keystr += key + "\t";
                        foreach (var item in data)
                        {
                            // Indexes every list with i from the key list, relying on the parse
                            // giving all lists equal length.
                            if (item.Key != "empty" && item.Key != "key" && item.Key.Length > 1 && item.Value[i] != "empty" && item.Value[i] != "translate")
                            {
                                keystr += item.Value[i] + "\t";
                            }
                        }
                        keystr += "\n";
                    }
                    FileInfo theSourceFile2 = null;
                    StreamWriter writer2 = null;

                    // Paths use backslashes and are resolved by
                    // CustomPlayerPrefs.GetDataPathFilename; CreateText overwrites an existing
                    // file and throws if the folder is missing.
                    theSourceFile2 = new FileInfo(CustomPlayerPrefs.GetDataPathFilename(@"LocalisationWorkspace\Data\MasterFile.csv"));
                    writer2 = theSourceFile2.CreateText();
                    writer2.WriteLine(keystr);
                    writer2.Close();
                }


                // Every entry but "empty" and "key" produces files; unlike the master file,
                // one-character names are included.
                foreach (var item in data)
                {
                    Debug.Log(item.Key);
                    if (item.Key != "empty")
                    {
                        if (item.Key != "key")
                        {
                            // Builds two texts together: an XML document with escaped ids and
                            // values, and a plain file with a #-prefixed header and one "id =
                            // value" line per id.
                            string txtMod = "#\n# " + item.Key + "\n#";
                            string txtSource = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<root>\n";
                            if (item.Value != null)
                            {
                                for (int itemData = 0; itemData < item.Value.Count; itemData++)
                                {
                                    // Without a "key" entry long enough for this index, the files
                                    // contain only the header or an empty root.
                                    if (item.Value[itemData] != null && data.ContainsKey("key") && data["key"].Count > itemData)
                                    {
                                        // Skips ids that are a lone double quote and values still
                                        // "empty" or "translate".
                                        if (data["key"][itemData] != "\"" && item.Value[itemData] != "empty" && item.Value[itemData] != "translate")
                                        {
                                            txtSource += "<data name=\"" + System.Security.SecurityElement.Escape(data["key"][itemData].ToLower()) + "\"><value>" + System.Security.SecurityElement.Escape(item.Value[itemData]) + "</value></data>\n";
                                            txtMod += "\n" + data["key"][itemData].ToLower() + " = " + item.Value[itemData];
                                        }
                                    }
                                }
                            }
                            txtSource += "</root>\n";

                            FileInfo theSourceFile = null;
                            StreamWriter writer = null;
                            FileInfo theSourceFile2 = null;
                            StreamWriter writer2 = null;
                            FileInfo theSourceFile3 = null;
                            StreamWriter writer3 = null;


                            // Only the English entry's XML is written, to MasterEnglishFile.txt.
                            if (item.Key == "en")
                            {
                                theSourceFile = new FileInfo(CustomPlayerPrefs.GetDataPathFilename(@"LocalisationWorkspace\Data\MasterEnglishFile.txt"));
                                writer = theSourceFile.CreateText();
                                writer.WriteLine(txtSource);
                                writer.Close();
                            }
                            // The same text goes to Approved, the Languages root and Unapproved,
                            // named by the entry key, e.g. fr.txt.
                            theSourceFile3 = new FileInfo(CustomPlayerPrefs.GetDataPathFilename(@"LocalisationWorkspace\Data\Resources\Languages\Approved\" + item.Key + ".txt"));
                            writer3 = theSourceFile3.CreateText();
                            writer3.WriteLine(txtMod);
                            writer3.Close();
                            theSourceFile2 = new FileInfo(CustomPlayerPrefs.GetDataPathFilename(@"LocalisationWorkspace\Data\Resources\Languages\" + item.Key + ".txt"));
                            writer2 = theSourceFile2.CreateText();
                            writer2.WriteLine(txtMod);
                            writer2.Close();


                            theSourceFile3 = new FileInfo(CustomPlayerPrefs.GetDataPathFilename(@"LocalisationWorkspace\Data\Resources\Languages\Unapproved\" + item.Key + ".txt"));
                            writer3 = theSourceFile3.CreateText();
                            writer3.WriteLine(txtMod);
                            writer3.Close();
                        }
                    }
                }
            }
            // The label shows GoogleTranslate's shared started and stored counts; it appears only
            // after parsing.
            if (GUI.Button(ScreenRect(0.3f, 0.1f, 0.1f, 0.1f), "translete texts"+"\n"+GoogleTranslate.TranslateCounter + "\n" + GoogleTranslate.TranslateCounterComplete))
            {

                // Only sets a flag; requests start on the next Update.
                istranslate  = true;

               }
            }
        }
    void Update()
    {
        // One pass over all entries, after which the flag is cleared, so each click starts
        // requests once.
        if(istranslate)
        {
            foreach (var item in data)
            {
                if (translate != null)
                    if (item.Key != "empty")
                    {
                        if (item.Key != "key")
                        {
                            for (int itemData = 0; itemData < item.Value.Count; itemData++)
                            {
                                if (item.Value[itemData] != null)
                                {
                                    // A cell qualifies only when it holds the text "null" and the
                                    // English entry has a non-empty value at the same index. It is
                                    // marked "translate" first so later passes and the writers
                                    // skip it; after a failed request it stays "translate".
                                    if (item.Value[itemData] == "null" && data.ContainsKey("en") && data["en"].Count > itemData && data["en"][itemData].Length > 0)
                                    {
                                        item.Value[itemData] = "translate";
                                        Debug.Log("translate " + data["en"][itemData] + "  " + itemData);
                                        // English is always the source and the entry key the
                                        // target code; the result is written back to this same
                                        // cell.
                                        StartCoroutine(translate.Translate(data["en"][itemData], "en", item.Key, GoogleTranslate.GoogleResultParse.OnlyFirst, data, item.Key, itemData));
                                    }
                                }
                            }
                        }
                    }
            }
        }
        istranslate = false;
    }
}
