// Stand-in for I2 Localization (I2.Loc): language sources filled by the game or the host, the
// current language, term lookup and the Localize component.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public class LanguageData
    {
        public string Name;
        public string Code;
    }

    public class TermData
    {
        public string Term;
        public string[] Languages = new string[0];

        public string GetTranslation(int languageIndex)
        {
            return languageIndex >= 0 && languageIndex < Languages.Length ? Languages[languageIndex] : null;
        }
    }

    public class LanguageSourceData
    {
        public List<LanguageData> mLanguages = new List<LanguageData>();
        public List<TermData> mTerms = new List<TermData>();

        public void AddLanguage(string languageName, string languageCode)
        {
            if (GetLanguageIndex(languageName) < 0)
            {
                mLanguages.Add(new LanguageData { Name = languageName, Code = languageCode });
            }
        }

        public int GetLanguageIndex(string languageName)
        {
            return mLanguages.FindIndex(l => string.Equals(l.Name, languageName, StringComparison.OrdinalIgnoreCase));
        }

        public int GetLanguageIndexFromCode(string code)
        {
            return mLanguages.FindIndex(l => string.Equals(l.Code, code, StringComparison.OrdinalIgnoreCase));
        }

        public TermData GetTermData(string term)
        {
            return string.IsNullOrEmpty(term) ? null : mTerms.Find(t => t.Term == term);
        }

        public TermData AddTerm(string term)
        {
            TermData data = GetTermData(term);
            if (data == null)
            {
                data = new TermData { Term = term, Languages = new string[mLanguages.Count] };
                mTerms.Add(data);
            }
            return data;
        }

        public List<string> GetTermsList()
        {
            return mTerms.ConvertAll(t => t.Term);
        }

        internal bool TryGetTranslation(string term, out string translation, string language)
        {
            translation = null;
            TermData data = GetTermData(term);
            if (data == null)
            {
                return false;
            }
            translation = data.GetTranslation(GetLanguageIndex(language)) ?? string.Empty;
            return translation.Length > 0;
        }
    }

    public static class LocalizationManager
    {
        private static readonly string[] rightToLeftCodes = { "ar", "he", "fa", "ur", "yi", "ps", "sd", "ug", "dv" };
        private static string currentLanguage;
        private static string currentLanguageCode;
        private static bool changeCultureInfo;

        static LocalizationManager()
        {
            EngineLoop.ResetHandlers += () =>
            {
                Sources.Clear();
                currentLanguage = null;
                currentLanguageCode = null;
                IsRight2Left = false;
                ForceShowKeysOnly = false;
            };
        }

        public static List<LanguageSourceData> Sources { get; } = new List<LanguageSourceData>();
        public static bool ForceShowKeysOnly { get; set; }
        public static bool IsRight2Left { get; private set; }

        // The first language of the sources until SetLanguageAndCode picks another.
        public static string CurrentLanguage
        {
            get
            {
                EnsureLanguage();
                return currentLanguage;
            }
        }

        public static string CurrentLanguageCode
        {
            get
            {
                EnsureLanguage();
                return currentLanguageCode;
            }
        }

        public static void AddSource(LanguageSourceData source)
        {
            if (source != null && !Sources.Contains(source))
            {
                Sources.Add(source);
            }
        }

        /// <summary>
        /// RememberLanguage is ignored and nothing is stored, whereas I2 Localization saves the
        /// chosen language so that it is restored in the next session.
        /// </summary>
        public static void SetLanguageAndCode(string LanguageName, string LanguageCode, bool RememberLanguage = true, bool Force = false)
        {
            if (!Force && currentLanguage == LanguageName && currentLanguageCode == LanguageCode)
            {
                return;
            }
            currentLanguage = LanguageName;
            currentLanguageCode = LanguageCode;
            IsRight2Left = IsRTL(LanguageCode);
            if (changeCultureInfo && !string.IsNullOrEmpty(LanguageCode))
            {
                try
                {
                    CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo(LanguageCode);
                }
                catch (CultureNotFoundException)
                {
                }
            }
            LocalizeAll(Force);
        }

        public static void EnableChangingCultureInfo(bool bEnable)
        {
            changeCultureInfo = bEnable;
        }

        private static void LocalizeAll(bool Force)
        {
            foreach (Localize l in UnityEngine.Object.FindObjectsOfType<Localize>())
            {
                l.OnLocalize(Force);
            }
        }

        // The current language's text of a term, or null when no source has the term.
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            TryGetTranslation(Term, out string translation, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage);
            return translation;
        }

        private static bool TryGetTranslation(string Term, out string Translation, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            Translation = null;
            if (string.IsNullOrEmpty(Term))
            {
                return false;
            }
            if (ForceShowKeysOnly)
            {
                Translation = Term;
                return true;
            }
            string language = overrideLanguage ?? CurrentLanguage;
            foreach (LanguageSourceData source in Sources)
            {
                if (source.GetTermData(Term) == null)
                {
                    continue;
                }
                bool found = source.TryGetTranslation(Term, out Translation, language);
                if (found && FixForRTL && overrideLanguage == null && IsRight2Left)
                {
                    Translation = ApplyRTLfix(Translation, maxLineLengthForRTL, ignoreRTLnumbers);
                }
                return found;
            }
            return false;
        }

        public static List<string> GetTermsList()
        {
            var terms = new List<string>();
            foreach (LanguageSourceData source in Sources)
            {
                foreach (string t in source.GetTermsList())
                {
                    if (!terms.Contains(t))
                    {
                        terms.Add(t);
                    }
                }
            }
            return terms;
        }

        /// <summary>
        /// SkipDisabled is ignored because these languages have no enabled flag, so every language
        /// of every source is listed, while I2 Localization leaves out disabled languages when the
        /// flag is true.
        /// </summary>
        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            var names = new List<string>();
            foreach (LanguageSourceData source in Sources)
            {
                foreach (LanguageData l in source.mLanguages)
                {
                    if (!names.Contains(l.Name))
                    {
                        names.Add(l.Name);
                    }
                }
            }
            return names;
        }

        // The device's language as an English name ("English", "French", ...).
        public static string GetCurrentDeviceLanguage(bool force = false)
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            while (!culture.IsNeutralCulture && culture.Parent != null && !culture.Parent.Equals(CultureInfo.InvariantCulture))
            {
                culture = culture.Parent;
            }
            return culture.Equals(CultureInfo.InvariantCulture) || string.IsNullOrEmpty(culture.Name) ? "English" : culture.EnglishName;
        }

        // The language of the sources that best matches the name, or null when none does.
        public static string GetSupportedLanguage(string Language, bool ignoreDisabled = false)
        {
            if (string.IsNullOrEmpty(Language))
            {
                return null;
            }
            List<string> all = GetAllLanguages();
            string exact = all.Find(l => string.Equals(l, Language, StringComparison.OrdinalIgnoreCase));
            if (exact != null)
            {
                return exact;
            }
            string stem = Stem(Language);
            return all.Find(l => string.Equals(Stem(l), stem, StringComparison.OrdinalIgnoreCase));
        }

        public static string GetLanguageCode(string Language)
        {
            foreach (LanguageSourceData source in Sources)
            {
                int index = source.GetLanguageIndex(Language);
                if (index >= 0)
                {
                    return source.mLanguages[index].Code;
                }
            }
            return string.Empty;
        }

        public static string GetLanguageFromCode(string Code, bool exactMatch = true)
        {
            if (string.IsNullOrEmpty(Code))
            {
                return null;
            }
            foreach (LanguageSourceData source in Sources)
            {
                int index = source.GetLanguageIndexFromCode(Code);
                if (index >= 0)
                {
                    return source.mLanguages[index].Name;
                }
            }
            if (!exactMatch)
            {
                string prefix = Code.Split('-')[0];
                foreach (LanguageSourceData source in Sources)
                {
                    LanguageData l = source.mLanguages.Find(x => x.Code != null && string.Equals(x.Code.Split('-')[0], prefix, StringComparison.OrdinalIgnoreCase));
                    if (l != null)
                    {
                        return l.Name;
                    }
                }
            }
            return null;
        }

        // Reverses each line for right-to-left display, breaking lines longer than maxCharacters at spaces;
        // digit runs keep their order when ignoreNumbers is set.
        public static string ApplyRTLfix(string line, int maxCharacters = 0, bool ignoreNumbers = true)
        {
            if (string.IsNullOrEmpty(line))
            {
                return line;
            }
            // This stub only reverses the characters of each line. I2 Localization's right-to-left
            // fix also joins Arabic letters into their connected forms, and that step is not done
            // here.
            var output = new StringBuilder();
            foreach (string rawLine in line.Split('\n'))
            {
                foreach (string part in Wrap(rawLine, maxCharacters))
                {
                    if (output.Length > 0)
                    {
                        output.Append('\n');
                    }
                    output.Append(Reverse(part, ignoreNumbers));
                }
            }
            return output.ToString();
        }

        // Puts a zero-width space between characters so Japanese and Chinese text can break anywhere.
        public static string ApplyJAFix(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            var sb = new StringBuilder(text.Length * 2);
            for (int i = 0; i < text.Length; i++)
            {
                sb.Append(text[i]);
                if (i < text.Length - 1 && !char.IsWhiteSpace(text[i]) && !char.IsWhiteSpace(text[i + 1]) && !char.IsHighSurrogate(text[i]) && text[i] != '\u200B' && text[i + 1] != '\u200B')
                {
                    sb.Append('\u200B');
                }
            }
            return sb.ToString();
        }

        // French typography: a non-breaking space before ? ! : ; and inside guillemets.
        public static string ApplyFRFix(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return text.Replace(" ?", "\u00A0?").Replace(" !", "\u00A0!").Replace(" :", "\u00A0:").Replace(" ;", "\u00A0;").Replace("« ", "«\u00A0").Replace(" »", "\u00A0»");
        }

        // Right-aligns a text component for right-to-left languages and left-aligns it otherwise.
        public static void AlignText(Component text)
        {
            if (text == null)
            {
                return;
            }
            PropertyInfo property = text.GetType().GetProperty("alignment", BindingFlags.Public | BindingFlags.Instance);
            if (property == null || !property.PropertyType.IsEnum || !property.CanWrite)
            {
                return;
            }
            string wanted = IsRight2Left ? "Right" : "Left";
            foreach (string name in Enum.GetNames(property.PropertyType))
            {
                if (name == wanted || name == "Upper" + wanted)
                {
                    property.SetValue(text, Enum.Parse(property.PropertyType, name));
                    return;
                }
            }
        }

        private static void EnsureLanguage()
        {
            if (currentLanguage != null)
            {
                return;
            }
            foreach (LanguageSourceData source in Sources)
            {
                if (source.mLanguages.Count > 0)
                {
                    currentLanguage = source.mLanguages[0].Name;
                    currentLanguageCode = source.mLanguages[0].Code;
                    IsRight2Left = IsRTL(currentLanguageCode);
                    return;
                }
            }
        }

        private static bool IsRTL(string code)
        {
            return !string.IsNullOrEmpty(code) && Array.IndexOf(rightToLeftCodes, code.Split('-')[0].ToLowerInvariant()) >= 0;
        }

        private static string Stem(string language)
        {
            int cut = language.IndexOf(" (", StringComparison.Ordinal);
            return (cut >= 0 ? language.Substring(0, cut) : language).Trim();
        }

        private static IEnumerable<string> Wrap(string line, int maxCharacters)
        {
            if (maxCharacters <= 0 || line.Length <= maxCharacters)
            {
                yield return line;
                yield break;
            }
            var current = new StringBuilder();
            foreach (string word in line.Split(' '))
            {
                if (current.Length > 0 && current.Length + 1 + word.Length > maxCharacters)
                {
                    yield return current.ToString();
                    current.Clear();
                }
                if (current.Length > 0)
                {
                    current.Append(' ');
                }
                current.Append(word);
            }
            if (current.Length > 0)
            {
                yield return current.ToString();
            }
        }

        private static string Reverse(string line, bool keepNumbers)
        {
            var sb = new StringBuilder(line.Length);
            int i = line.Length - 1;
            while (i >= 0)
            {
                if (keepNumbers && char.IsDigit(line[i]))
                {
                    int end = i;
                    while (i >= 0 && char.IsDigit(line[i]))
                    {
                        i--;
                    }
                    sb.Append(line, i + 1, end - i);
                    continue;
                }
                sb.Append(line[i]);
                i--;
            }
            return sb.ToString();
        }
    }

    // Shows a term's translation in the text component (any component with a writable string "text")
    // on the same GameObject, and again whenever the language changes. A term that no source has is shown as is;
    // an empty term leaves the text alone.
    public class Localize : MonoBehaviour
    {
        [SerializeField]
        private string mTerm = string.Empty;

        public string Term
        {
            get => mTerm;
            set => SetTerm(value);
        }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize(true);
        }

        /// <summary>
        /// Force is ignored and the text is written again on every call, whereas I2 Localization's
        /// Localize skips the update when the term and language are unchanged unless Force is set.
        /// </summary>
        public bool OnLocalize(bool Force = false)
        {
            if (string.IsNullOrEmpty(mTerm))
            {
                return false;
            }
            string text = LocalizationManager.GetTranslation(mTerm) ?? mTerm;
            foreach (Component c in GetComponents<Component>())
            {
                if (c == this)
                {
                    continue;
                }
                PropertyInfo p = c.GetType().GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
                if (p != null && p.PropertyType == typeof(string) && p.CanWrite)
                {
                    p.SetValue(c, text);
                    return true;
                }
            }
            return false;
        }

        protected virtual void OnEnable()
        {
            OnLocalize();
        }
    }
}
