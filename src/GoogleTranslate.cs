/*
 * Sends text to Google Translate's web endpoint from a Unity coroutine, reduces the bracketed
 * reply to the translated string, cleans it and stores it into a caller-owned dictionary of string
 * lists. Translate is the entry point: it strips separator characters from the input, builds a
 * query URL from the source and target codes, waits on a WWW request, parses the reply according
 * to GoogleResultParse, then writes the cleaned text at data[key1][key2]. Two static counters,
 * shared by every instance, count requests started and results stored. GetLanguageISO separately
 * maps a GoogleLanguage value to a code through a lazily filled table, with a culture-name lookup
 * and an English fallback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
///<summary>
/// Google Translate C# class
/// </summary>
public class GoogleTranslate
{

    /// <summary>
    /// Dictionary to store all the culture
    /// </summary>
    private Dictionary<GoogleLanguage, string> LanguageISO = new Dictionary<GoogleLanguage, string>();
    /// <summary>
    /// Enum of GoogleResultParse
    /// </summary>
    public enum GoogleResultParse
    {
        /// <summary>
        /// Keep the raw reply body; only the character cleanup applied to every result changes it.
        /// </summary>
        None,
        /// <summary>
        /// Keep only the text between the first two double quotes of the reply.
        /// </summary>
        OnlyFirst,
        /// <summary>
        /// Concatenate the quoted pieces found inside the first bracketed quoted run of the reply.
        /// </summary>
        RegularExpression
    }
    /// <summary>
    /// Number of finished translations
    /// </summary>
    public static int TranslateCounterComplete = 0;
    /// <summary>
    /// Private method to retrieve the ISO language string from the enum
    /// </summary>
    /// <param name="gl">Enum Google Language</param>
    /// <returns>ISO string</returns>
    string GetLanguageISO(GoogleLanguage gl)
    {
        // The table is filled lazily on first lookup: the field starts as an empty dictionary, so
        // Count is zero until then. Once it holds entries it is not refilled.
        if (LanguageISO == null || LanguageISO.Count() == 0)
        {
            LanguageISO = new Dictionary<GoogleLanguage, string>();
            LanguageISO.Add(GoogleLanguage.Afrikaans, "af");
            LanguageISO.Add(GoogleLanguage.Albanian, "sq");
            LanguageISO.Add(GoogleLanguage.Arabic, "ar");
            LanguageISO.Add(GoogleLanguage.Armenian, "hy");
            LanguageISO.Add(GoogleLanguage.Azerbaijani, "az");
            LanguageISO.Add(GoogleLanguage.Basque, "eu");
            LanguageISO.Add(GoogleLanguage.Belarusian, "be");
            LanguageISO.Add(GoogleLanguage.Bengali, "bn");
            LanguageISO.Add(GoogleLanguage.Bulgarian, "bg");
            LanguageISO.Add(GoogleLanguage.Catalan, "ca");
            // Values are returned verbatim, so region-qualified codes such as this one come back
            // unchanged.
            LanguageISO.Add(GoogleLanguage.Chinese, "zh-CN");
            LanguageISO.Add(GoogleLanguage.Croatian, "hr");
            LanguageISO.Add(GoogleLanguage.Czech, "cs");
            LanguageISO.Add(GoogleLanguage.Danish, "da");
            LanguageISO.Add(GoogleLanguage.Dutch, "nl");
            LanguageISO.Add(GoogleLanguage.English, "en");
            LanguageISO.Add(GoogleLanguage.Esperanto, "eo");
            LanguageISO.Add(GoogleLanguage.Estonian, "et");
            LanguageISO.Add(GoogleLanguage.Filipino, "tl");
            LanguageISO.Add(GoogleLanguage.Finnish, "fi");
            LanguageISO.Add(GoogleLanguage.French, "fr");
            LanguageISO.Add(GoogleLanguage.Galician, "gl");
            LanguageISO.Add(GoogleLanguage.German, "de");
            LanguageISO.Add(GoogleLanguage.Georgian, "ka");
            LanguageISO.Add(GoogleLanguage.Greek, "el");
            LanguageISO.Add(GoogleLanguage.HaitianCreole, "ht");
            LanguageISO.Add(GoogleLanguage.Hebrew, "iw");
            LanguageISO.Add(GoogleLanguage.Hindi, "hi");
            LanguageISO.Add(GoogleLanguage.Hungarian, "hu");
            LanguageISO.Add(GoogleLanguage.Icelandic, "is");
            LanguageISO.Add(GoogleLanguage.Indonesian, "id");
            LanguageISO.Add(GoogleLanguage.Irish, "ga");
            LanguageISO.Add(GoogleLanguage.Italian, "it");
            LanguageISO.Add(GoogleLanguage.Japanese, "ja");
            LanguageISO.Add(GoogleLanguage.Korean, "ko");
            LanguageISO.Add(GoogleLanguage.Lao, "lo");
            LanguageISO.Add(GoogleLanguage.Latin, "la");
            LanguageISO.Add(GoogleLanguage.Latvian, "lv");
            LanguageISO.Add(GoogleLanguage.Lithuanian, "lt");
            LanguageISO.Add(GoogleLanguage.Macedonian, "mk");
            LanguageISO.Add(GoogleLanguage.Malay, "ms");
            LanguageISO.Add(GoogleLanguage.Maltese, "mt");
            LanguageISO.Add(GoogleLanguage.Norwegian, "no");
            LanguageISO.Add(GoogleLanguage.Persian, "fa");
            LanguageISO.Add(GoogleLanguage.Polish, "pl");
            LanguageISO.Add(GoogleLanguage.Portuguese, "pt");
            LanguageISO.Add(GoogleLanguage.Romanian, "ro");
            LanguageISO.Add(GoogleLanguage.Russian, "ru");
            LanguageISO.Add(GoogleLanguage.Serbian, "sr");
            LanguageISO.Add(GoogleLanguage.Slovak, "sk");
            LanguageISO.Add(GoogleLanguage.Slovenian, "sl");
            LanguageISO.Add(GoogleLanguage.Spanish, "es");
            LanguageISO.Add(GoogleLanguage.Swahili, "sw");
            LanguageISO.Add(GoogleLanguage.Swedish, "sv");
            LanguageISO.Add(GoogleLanguage.Tamil, "ta");
            LanguageISO.Add(GoogleLanguage.Telugu, "te");
            LanguageISO.Add(GoogleLanguage.Thai, "th");
            LanguageISO.Add(GoogleLanguage.Turkish, "tr");
            LanguageISO.Add(GoogleLanguage.Ukrainian, "uk");
            LanguageISO.Add(GoogleLanguage.Urdu, "ur");
            LanguageISO.Add(GoogleLanguage.Vietnamese, "vi");
            LanguageISO.Add(GoogleLanguage.Welsh, "cy");
            LanguageISO.Add(GoogleLanguage.Yiddish, "yi");
        }

        // Every named language in the enum has an entry above, so only GoogleLanguageStart,
        // GoogleLanguageEnd or an integer cast to the enum go past this point.
        if (LanguageISO.ContainsKey(gl))
            return LanguageISO[gl];
        // Compares the lowercased enum name with the lowercased English name of each neutral
        // culture and returns the first matching culture's name.
        foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
        {
            if (ci.EnglishName.ToLower() == gl.ToString().ToLower())
            {
                return ci.Name;
            }
        }
        // With no match the result is English rather than an exception.
        return "en";
    }

    /// <summary>
    /// Incremented as each Translate coroutine starts, before any request, so it minus
    /// TranslateCounterComplete gives requests still pending or failed.
    /// </summary>
    public static int TranslateCounter = 0;
    /// <summary>
    /// Coroutine: it runs only when passed to StartCoroutine, and its result goes to
    /// data[key1][key2], not a return value. The list under key1 must already hold at least key2 +
    /// 1 items or the final write throws. The language arguments go into the URL as given.
    /// </summary>
    public IEnumerator Translate(string sourceText, string sourceLanguageISO, string targetLanguageISO, GoogleResultParse resultParse, Dictionary<string, List<string>> data, string key1, int key2)
    {
        TranslateCounter++;
        // Tabs, semicolons, newlines, NULs, equals signs and double quotes become spaces before
        // sending.
        string sourceTextTranslate = sourceText.Replace("\t", " ");
        sourceTextTranslate = sourceTextTranslate.Replace(";", " ");
        sourceTextTranslate = sourceTextTranslate.Replace("\n", " ");
        sourceTextTranslate = sourceTextTranslate.Replace("\0", " ");
        sourceTextTranslate = sourceTextTranslate.Replace("=", " ");
        sourceTextTranslate = sourceTextTranslate.Replace("\"", " ");
        // Each pass turns a run of n spaces into about n/2, so two passes reduce up to four spaces
        // to one (4 → 2 → 1) while five end as two (5 → 3 → 2).
        sourceTextTranslate = sourceTextTranslate.Replace("  ", " ");
        sourceTextTranslate = sourceTextTranslate.Replace("  ", " ");
        WWWForm form = new WWWForm();
        // The first string is chosen when a draw is below 0.3 (30%); otherwise a second,
        // independent draw above 0.7 picks the next (30% of the remaining 70%, about 21%), and the
        // last gets about 49%. Adding any form field makes WWW send a POST.
        form.AddField("user-agent", (UnityEngine.Random.value < 0.3) 
            ? "Mozilla/5.0 (X11; Ubuntu; Linux armv7l; rv:17.0) Gecko/20100101 Firefox/17.0" 
            : (UnityEngine.Random.value > 0.7)
                ? "Mozilla/5.0 (Macintosh; U; Intel Mac OS X 10.5; en-US; rv:1.9.1b3) Gecko/20090305 Firefox/3.1b3 GTB5"
                : "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:2.0b8pre) Gecko/20101114 Firefox/4.0b8pre");
        form.AddField("accept-charset", "UTF-8");

        // The cleaned text is percent-encoded by EscapeDataString so spaces and non-ASCII
        // characters survive in the q parameter.
        string url = string.Format("https://translate.google.com/translate_a/single?client=t&sl={0}&tl={1}&hl=en"
                                                                                    + "&dt=bd"
                                                                                    + "&dt=ex"
                                                                                    + "&dt=ld" 
                                                                                    + "&dt=md" 
                                                                                    + "&dt=qc" 
                                                                                    + "&dt=rw" 
                                                                                    + "&dt=rm" 
                                                                                    + "&dt=ss" 
                                                                                    + "&dt=t" 
                                                                                    + "&dt=at"
                                                                                    +"&ie=UTF-8&oe=UTF-8&source=btn&ssel=0&tsel=0&kc=0&q={2}", sourceLanguageISO, targetLanguageISO, Uri.EscapeDataString(sourceTextTranslate));
        WWW www = null;
        www = new WWW(url, form);
        // Suspends the coroutine until the request finishes, whether or not it succeeded.
        yield return www;
        
        // On an error nothing is written and TranslateCounterComplete is unchanged, so the target
        // slot keeps whatever the caller left there.
        if (www != null && string.IsNullOrEmpty(www.error))
        {
            string textResult = string.Empty;
            
            switch (resultParse)
            {
                case GoogleResultParse.None:
                    textResult = www.text;
                    break;
                case GoogleResultParse.RegularExpression:
                    textResult = ParseTranslateResultRegular(www.text);
                    break;
                case GoogleResultParse.OnlyFirst:
                    textResult = ParseTranslateResult(www.text);
                    break;
                default:
                    textResult = www.text;
                    break;
            }
            // The same characters removed from the input, plus "...", are removed from the result,
            // so a stored value holds no tab, newline, equals sign or quote to break the
            // tab-separated and "key = value" lines TextConverter writes.
            textResult = textResult.Replace("\t", " ");
            textResult = textResult.Replace(";", " ");
            textResult = textResult.Replace("\n", " ");
            textResult = textResult.Replace("\0", " ");
            textResult = textResult.Replace("=", " ");
            textResult = textResult.Replace("\"", " ");
            textResult = textResult.Replace("...", " ");
            // Four halving passes: 16 spaces end as one (16 → 8 → 4 → 2 → 1), while 17 end as two
            // (17 → 9 → 5 → 3 → 2).
            textResult = textResult.Replace("  ", " ");
            textResult = textResult.Replace("  ", " ");
            textResult = textResult.Replace("  ", " ");
            textResult = textResult.Replace("  ", " ");
            // Each pass removes one space beside a brace, so up to three on each side go; e.g. "{
            // 0  }" becomes "{0}" after two rounds.
            textResult = textResult.Replace("{ ", "{");
            textResult = textResult.Replace(" }", "}");
            textResult = textResult.Replace("{ ", "{");
            textResult = textResult.Replace(" }", "}");
            textResult = textResult.Replace("{ ", "{");
            textResult = textResult.Replace(" }", "}");
            // The only output: it overwrites the slot in the caller's dictionary, replacing any
            // placeholder there.
            data[key1][key2] = textResult;
            // Counted after the write, so this counts stored results, not finished requests.
            TranslateCounterComplete++;
        }
        
    }


    /// <summary>
    /// Method to parse result using regular expression
    /// </summary>
    /// <param name="data">raw result from Google Translate</param>
    /// <returns>parsed result</returns>
    string ParseTranslateResultRegular(string data)
    {
        // First takes the leftmost run that starts with [" and ends at the nearest "] after it; a
        // reply with no such run gives an empty string and so an empty result.
        string s = Regex.Match(data, @"[\[]"".*?""[\]]", RegexOptions.None).Groups[0].Value;
        string result = string.Empty;
        // Inside that run, each [" up to the next quote is collected, in order.
        MatchCollection mc = Regex.Matches(s, @"\["".*?""", RegexOptions.None);
        for (int i = 0; i < mc.Count; i++)
        {
            result += mc[i].Value;
        }
        // Example: [[["Hola","Hello"]] gives the run ["Hola","Hello"], then the piece ["Hola", and
        // after stripping quotes and brackets, Hola.
        result = result.Replace("\"", string.Empty);
        result = result.Replace("[", string.Empty);
        return result;
    }
    /// <summary>
    /// Method to parse result using for loop
    /// </summary>
    /// <param name="data">Raw data from Google Translate</param>
    /// <returns>Parsed text</returns>
    string ParseTranslateResult(string data)
    {
        string s = data;
        string result = string.Empty;
        int j = 0;
        // Counts double quotes in j, keeps the characters seen while j is 1 except the quote
        // itself, and stops at the second quote. E.g. [[["Hola","Hello"... gives Hola; a reply
        // with no quote gives an empty string, and one with a single quote gives everything after
        // it.
        for (int i = 0; j < 2 && i < s.Count(); i++)
        {
            if (s[i] == '\"')
                j++;
            if (j == 1)
                if(s[i] != '\"')
                result += s[i];
        }
        return result;
    }

    /// <summary>
    /// Enum of Google supported translation language
    /// </summary>
    public enum GoogleLanguage
    {
        /// <summary>
        /// GoogleLanguageStart and GoogleLanguageEnd bracket the languages and have no table entry
        /// in GetLanguageISO.
        /// </summary>
        GoogleLanguageStart,
        Afrikaans,
        Albanian,
        Arabic,
        Armenian,
        Azerbaijani,
        Basque,
        Belarusian,
        Bengali,
        Bulgarian,
        Catalan,
        Chinese,
        Croatian,
        Czech,
        Danish,
        Dutch,
        English,
        Esperanto,
        Estonian,
        Filipino,
        Finnish,
        French,
        Galician,
        German,
        Georgian,
        Greek,
        HaitianCreole,
        Hebrew,
        Hindi,
        Hungarian,
        Icelandic,
        Indonesian,
        Irish,
        Italian,
        Japanese,
        Korean,
        Lao,
        Latin,
        Latvian,
        Lithuanian,
        Macedonian,
        Malay,
        Maltese,
        Norwegian,
        Persian,
        Polish,
        Portuguese,
        Romanian,
        Russian,
        Serbian,
        Slovak,
        Slovenian,
        Spanish,
        Swahili,
        Swedish,
        Tamil,
        Telugu,
        Thai,
        Turkish,
        Ukrainian,
        Urdu,
        Vietnamese,
        Welsh,
        Yiddish,
        GoogleLanguageEnd
    }



}
