/*
 * Looks up display strings from a CSV text resource named "Localization", which is loaded the
 * first time GetString is called. LoadLocalization picks one column from the system language. It
 * then splits each line with SplitCsvLine and stores the first field as the key and the chosen
 * column as the value. Once the table exists, GetString returns "NOT FOUND" for any absent key.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

public class LocalizationManager : BaseGameManager<LocalizationManager>
{
    /// <summary>
    /// Null until LoadLocalization runs; GetString treats null as "not loaded yet".
    /// </summary>
    private Dictionary<string, string> localization;

    public LocalizationManager()
    {
    }

    public string GetString(string key)
    {
        if (localization != null)
        {
            if (localization.ContainsKey(key))
            {
                return localization[key];
            }

            return "NOT FOUND";
        }

        // After LoadLocalization the field is non-null, so the retry takes the lookup branch.
        LoadLocalization();
        return GetString(key);
    }

    public void LoadLocalization()
    {
        UnityEngine.TextAsset textAsset = UnityEngine.Resources.Load<UnityEngine.TextAsset>("Localization");
        // Lines split on "\r\n" or "\n", and empty lines are skipped; the regex stops fields at "\r".
        string[] lines = textAsset.text.Split(new string[] {"\r\n", "\n"}, StringSplitOptions.RemoveEmptyEntries);
        localization = new Dictionary<string, string>();
        // Column offset: field 0 is the key, so language 0 reads field 1, Russian (1) reads field
        // 2 and Chinese (4) reads field 5.
        int language;
           
        switch (UnityEngine.Application.systemLanguage)
        {
            case UnityEngine.SystemLanguage.Russian:
                language = 1;
                break;

            case UnityEngine.SystemLanguage.Portuguese:
                language = 2;
                break;

            case UnityEngine.SystemLanguage.ChineseSimplified:
            case UnityEngine.SystemLanguage.ChineseTraditional:
            case UnityEngine.SystemLanguage.Chinese:
                language = 4;
                break;

            case UnityEngine.SystemLanguage.French:
                language = 5;
                break;

            default:
                language = 0;
                break;
        }       

        // IsBrazilianLang returns false, so language keeps the value the switch chose.
        if (!UnityEngine.Application.isEditor && IsBrazilianLang())
        {
            language = 3;
        }
        
        foreach (string line in lines)
        {
            var splittedLine = SplitCsvLine(line);

            // Dictionary.Add throws on a repeated key, and the index throws if a line has fewer
            // than language + 2 fields.
            localization.Add(splittedLine[0], splittedLine[language + 1]);
        }
    }

    public static string[] SplitCsvLine(string line)
    {
        // Each match is one field: an empty field before a comma, a double-quoted field in which
        // "" stands for a quote, or an unquoted run. Group x is the value, and doubled quotes are
        // left as they are.
        return (from Match m in Regex.Matches(line,
            @"(((?<x>(?=[,\r\n]+))|""(?<x>([^""]|"""")+)""|(?<x>[^,\r\n]+)),?)",
            RegexOptions.ExplicitCapture)
            select m.Groups[1].Value).ToArray();
    }

    private static bool IsBrazilianLang()
    {
        return false;
    }
}
