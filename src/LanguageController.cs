/*
 * Chooses the active localisation culture and serves localised strings with right-to-left
 * handling. Half a second after Awake, it restores a saved language code or maps the device's
 * system language to a supported culture. Every culture switch here is followed by setRLT, which
 * stores the static RTL flag and toggles the registered GameObjects. GetString, GetStringFormat
 * and the static helpers turn ASCII digits into Arabic-Indic digits while RTL is on, and
 * ReplaseFraction fills in faction and unit placeholders.
 */
using UnityEngine;
using Quaravel.Localisation;
using System;
using System.Collections;
using System.Collections.Generic;

public class LanguageController : SingletonMonoBehaviour <LanguageController>
{
	/// <summary>
	/// CustomPlayerPrefs key for a saved language code; when present, it takes priority over the
	/// system language.
	/// </summary>
	const string      languageCodeKey = "LanguageCodeKey";

	/// <summary>
	/// Assigned in ChangeLanguage from the culture that is loaded before any switch in that call.
	/// </summary>
	private QuaravelCultureInfo currentCulture;
	/// <summary>
	/// Written to langError.txt when the controller is destroyed; an empty value skips the write.
	/// </summary>
	private string       langError = string.Empty;
    /// <summary>
    /// Objects visible only in RTL mode; the LTR list holds the opposite set, and setRLT walks
    /// both.
    /// </summary>
    private List<GameObject> ListenersActiveOnRTL = new List<GameObject>();
    private List<GameObject> ListenersActiveOnLTR = new List<GameObject>();
    public static bool IsRTL {get{return _isRTL;}}
    /// <summary>
    /// Static so the static helpers can read it without the instance; stays false until a culture
    /// is applied.
    /// </summary>
    private static bool _isRTL = false;

	private void Awake()
	{
		// Until the coroutine runs, IsRTL stays false and attached objects keep the left-to-right
		// state.
		StartCoroutine (WaitChangeLanguage(0.5f));
	}

	IEnumerator WaitChangeLanguage( float waitTime )
	{
		yield return new WaitForSeconds( waitTime );
		SystemLanguage leng = Application.systemLanguage;
        // If the saved code matches no supported culture, nothing changes and the system language
        // is not tried instead.
        if (CustomPlayerPrefs.HasKey(languageCodeKey))
        {
			var currentLanguageCode = CustomPlayerPrefs.GetString(languageCodeKey);
            var cult = LocalisationManager.Instance.AllSupportedCultures.ToArray();
            // The loop does not break, so with duplicate codes the last match is applied.
            for (int i = 0; i < cult.Length; i++)
            {
                if (currentLanguageCode == cult[i].LanguageCode)
                {
                    LocalisationManager.Instance.ChangeCulture(cult[i]);
                    setRLT(cult[i].IsRightToLeft);
                }
            }
		}else{
			ChangeLanguage (leng);
		}
	}

	private void OnDestroy()
    {
        if (langError.Length > 0)
        {
            // CreateText replaces any existing file at that path.
            var sw = new System.IO.FileInfo(CustomPlayerPrefs.GetDataPathFilename("langError.txt")).CreateText();
            sw.WriteLine(langError);
            sw.Close();
        }
    }

    /// <summary>
    /// The current state is applied at once, so an object is correct whether it is attached before
    /// or after a switch.
    /// </summary>
    public void attachActiveOnRTL(GameObject subject)
    {
        ListenersActiveOnRTL.Add(subject);
        subject.SetActive(_isRTL);
    }

    public void detachActiveOnRTL(GameObject subject)
    {
        // List.Remove drops only the first occurrence, so an object attached twice stays
        // registered once.
        ListenersActiveOnRTL.Remove(subject);
    }
	
    public void attachActiveOnLTR(GameObject subject)
    {
        ListenersActiveOnLTR.Add(subject);
        subject.SetActive(!_isRTL);
    }

    public void detachActiveOnLTR(GameObject subject)
    {
        ListenersActiveOnLTR.Remove(subject);
    }

    /// <summary>
    /// Null checks skip destroyed objects, which Unity compares equal to null, when they are still
    /// in the lists because they were never detached.
    /// </summary>
    public void setRLT(bool RTL)
    {
        _isRTL = RTL;
        foreach (var subject in ListenersActiveOnRTL)
        {
            if(subject != null)
                subject.SetActive(RTL);
        }
        foreach (var subject in ListenersActiveOnLTR)
        {
            if(subject != null)
                subject.SetActive(!RTL);
        }
    }

	public void ChangeLanguage(SystemLanguage leng)
    {
		currentCulture = LocalisationManager.Instance.CurrentlyLoadedCulture;

		var cult = LocalisationManager.Instance.AllSupportedCultures.ToArray();
		// Collects every supported code for the log line; for example, cultures en and ar give "
		// en ar".
		var looking = "";
	
		foreach (var t in cult) {
			looking += " "+t.LanguageCode;
	
			// Russian, Belarusian and Ukrainian all map to "ru"; the continue only skips the
			// else-if chain below for this culture.
			if (leng == SystemLanguage.Russian || leng == SystemLanguage.Belarusian || leng == SystemLanguage.Ukrainian) {
				if (t.LanguageCode == "ru") {
					LocalisationManager.Instance.ChangeCulture (t);
                    setRLT(t.IsRightToLeft);
					continue;
				}
			}
			// Each branch maps one system language to one code and applies the culture when the
			// loop reaches it; a language with no branch leaves the culture and RTL flag
			// unchanged.
			if (leng == SystemLanguage.English) {
				if (t.LanguageCode == "en") {
					LocalisationManager.Instance.ChangeCulture (t);
                    setRLT(t.IsRightToLeft);

				}
			} else if (leng == SystemLanguage.Swedish) {
				if (t.LanguageCode == "sv") {
					LocalisationManager.Instance.ChangeCulture (t);
                    setRLT(t.IsRightToLeft);
				}
            } else if (leng == SystemLanguage.Arabic) {
                if (t.LanguageCode == "ar") {
                    LocalisationManager.Instance.ChangeCulture(t);
                    setRLT(t.IsRightToLeft);
                }
            } else if (leng == SystemLanguage.German) {
				if (t.LanguageCode == "de") {
					LocalisationManager.Instance.ChangeCulture (t);
                    setRLT(t.IsRightToLeft);
				}
			} else if (leng == SystemLanguage.Spanish) {
				if (t.LanguageCode == "es") {
					LocalisationManager.Instance.ChangeCulture (t);
                    setRLT(t.IsRightToLeft);
				}
			} else if (leng == SystemLanguage.French) {
				if (t.LanguageCode == "fr") {
					LocalisationManager.Instance.ChangeCulture (t);
                    setRLT(t.IsRightToLeft);
				}
			} else if (leng == SystemLanguage.Italian) {
				if (t.LanguageCode == "it") {
					LocalisationManager.Instance.ChangeCulture (t);
                    setRLT(t.IsRightToLeft);
				}
			} else if (leng == SystemLanguage.Korean) {
				if (t.LanguageCode == "ko") {
					LocalisationManager.Instance.ChangeCulture (t);
                    setRLT(t.IsRightToLeft);
				}
			} else if (leng == SystemLanguage.Portuguese) {
				if (t.LanguageCode == "pt") {
					LocalisationManager.Instance.ChangeCulture (t);
                    setRLT(t.IsRightToLeft);
				}
			} else if (leng == SystemLanguage.Chinese || leng == SystemLanguage.ChineseSimplified || leng == SystemLanguage.ChineseTraditional) {
				if (t.LanguageCode == "zh-CN") {
					LocalisationManager.Instance.ChangeCulture (t);
                    setRLT(t.IsRightToLeft);
				}
			} else if (leng == SystemLanguage.Japanese) {
				if (t.LanguageCode == "ja") {
					LocalisationManager.Instance.ChangeCulture (t);
                    setRLT(t.IsRightToLeft);
				}
			} 
		}
		Log.Simple("All support lang: " + looking);
	}

    public String getCountryCode()
    {
        // Returns the loaded culture's language code, such as "en" or "zh-CN".
        return LocalisationManager.Instance.CurrentlyLoadedCulture.LanguageCode;
    }

	public string GetString( string LocalisationKey )
	{
		string outputString = LocalisationKey;
		// Keys are lowercased before lookup, so "Faction.Pirates" and "faction.pirates" resolve
		// the same entry.
		string localisationKeyLowerCase = LocalisationKey.ToLower();
		outputString = (string)LocalisationManager.Instance.GetTextValue( localisationKeyLowerCase );
        // In RTL mode every ASCII digit in the text is converted, including those inside
        // placeholders such as {0}; ArabicStringFormat converts its index to match.
        if(IsRTL == true)
            outputString = GetArabicIndicNumerals(outputString);
		return outputString;
	}

    public string GetStringFormat(string LocalisationKey,params object[] values)
    {
        // Digits are converted again after substitution, so numbers from the values also appear as
        // Arabic-Indic digits in RTL mode.
        return GetArabicIndicNumeralsIsRTL(ArabicStringFormat(GetString( LocalisationKey ), values));
    }

    /// <summary>
    /// Maps each ASCII digit to the Arabic-Indic digit of the same value and leaves other
    /// characters alone, then reorders signs. For example, "+5" becomes "٥+" and "50%" becomes
    /// "%٥٠". For "-12%", the result is "١٢%-", because once the minus is appended the percent is
    /// no longer last.
    /// </summary>
    public static string GetArabicIndicNumerals(string Numerals)
    {
        char[] charNumerals = Numerals.ToCharArray();
        for (int i = 0; i < Numerals.Length; ++i)
        {
            if (charNumerals[i] == '0')
            {
                charNumerals[i] = '٠';
            }
            else if (charNumerals[i] == '1')
            {
                charNumerals[i] = '١';
            }
            else if (charNumerals[i] == '2')
            {
                charNumerals[i] = '٢';
            }
            else if (charNumerals[i] == '3')
            {
                charNumerals[i] = '٣';
            }
            else if (charNumerals[i] == '4')
            {
                charNumerals[i] = '٤';
            }
            else if (charNumerals[i] == '5')
            {
                charNumerals[i] = '٥';
            }
            else if (charNumerals[i] == '6')
            {
                charNumerals[i] = '٦';
            }
            else if (charNumerals[i] == '7')
            {
                charNumerals[i] = '٧';
            }
            else if (charNumerals[i] == '8')
            {
                charNumerals[i] = '٨';
            }
            else if (charNumerals[i] == '9')
            {
                charNumerals[i] = '٩';
            }

        }
        string StringNumerals = new string(charNumerals);
        // Only a sign in the first position moves; signs elsewhere stay where they are.
        if (StringNumerals.IndexOf('-') == 0)
        {
            StringNumerals = StringNumerals.Remove(0, 1);
            StringNumerals = StringNumerals + "-";
        }
        if (StringNumerals.IndexOf('+') == 0)
        {
            StringNumerals = StringNumerals.Remove(0, 1);
            StringNumerals = StringNumerals + "+";
        }
        // IndexOf finds the first '%', so "5%%" is left alone; for an empty string both sides are
        // -1, and the second test keeps Remove(-1, 1) from running.
        if (StringNumerals.IndexOf('%') == StringNumerals.Length - 1 && StringNumerals.IndexOf('%') != -1)
        {
            StringNumerals = StringNumerals.Remove(StringNumerals.Length - 1, 1);
            StringNumerals = StringNumerals.Insert(0, "%");
        }

        return StringNumerals;
    }

    /// <summary>
    /// Only the first matching group is applied: a string containing "[faction" returns after those
    /// three replacements, so any "[my.faction]" or "[unit]" in it stays. "[faction1]" and
    /// "[faction]" get the other side's name, and "[faction2]" gets the player's own.
    /// </summary>
    public static string ReplaseFraction(string patternString)
    {
        if (patternString.Contains("[faction"))
        {
            string piratesLocKey = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Faction.Pirates");
            string ninajsLocKey = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Faction.Ninjas");
            string retSTING = string.Empty;

            retSTING = patternString.Replace("[faction1]", UserData.isNinjaFaction ? piratesLocKey : ninajsLocKey);
            retSTING = retSTING.Replace("[faction2]", UserData.isNinjaFaction ? ninajsLocKey : piratesLocKey);
            retSTING = retSTING.Replace("[faction]", UserData.isNinjaFaction ? piratesLocKey : ninajsLocKey);

            return retSTING;
        }

        if (patternString.Contains("[my.faction]"))
        {
            string piratesLocKey = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Faction.Pirates");
            string ninajsLocKey = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Faction.Ninjas");
            string retSTRING = string.Empty;

            retSTRING = patternString.Replace("[my.faction]", UserData.isNinjaFaction ? ninajsLocKey : piratesLocKey);
            retSTRING = retSTRING.Replace("[other.faction]", UserData.isNinjaFaction ? piratesLocKey : ninajsLocKey);

            return retSTRING;
        }

        // The unit name is chosen by faction; ninja players get "units.name.1" and others get the
        // ".pirate" variant.
        if (patternString.Contains("[unit]"))
        {
            string ninajsLocKey = SingletonMonoBehaviour<LanguageController>.Instance.GetString("units.name.1");
            string piratesLocKey = SingletonMonoBehaviour<LanguageController>.Instance.GetString("units.name.1.pirate");
            string retSTRING = string.Empty;

            retSTRING = patternString.Replace("[unit]", UserData.isNinjaFaction ? ninajsLocKey : piratesLocKey );

            return retSTRING;
        }

        return patternString;
    }

    public static string GetArabicIndicNumeralsIsRTL(string Numerals)
    {
        // When Instance is null or RTL is off, the text is returned unchanged.
        if (SingletonMonoBehaviour<LanguageController>.Instance != null && LanguageController.IsRTL == true)
        {
            return LanguageController.GetArabicIndicNumerals(Numerals);
        }

        return Numerals;
    }

    /// <summary>
    /// Placeholders are replaced by plain string replacement, so other braces never throw. In RTL
    /// mode the index is converted to match text already converted by GetString; for example, index
    /// 10 looks for "{١٠}". Every occurrence is replaced, and a null entry in dataparams throws on
    /// ToString.
    /// </summary>
    public static string ArabicStringFormat(string data, params object[] dataparams)
    {
        string retData = data;
        for (int i = 0; i < dataparams.Length; i++)
        {
            string keyIndex = i.ToString();
            if (LanguageController.IsRTL == true)
                keyIndex = LanguageController.GetArabicIndicNumerals(keyIndex);
            retData = retData.Replace("{"+ keyIndex +"}", dataparams[i].ToString());
        }
        return retData;
    }
}
