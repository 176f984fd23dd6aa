// Stand-in for the NetSpell spell checker (NetSpell.SpellChecker), used by the log-item editor
// (DALVEREX/DORROTRA/EditLogItemForm.cs). The word list is read from the dictionary file (one word
// per line, after a "[Words]" line where there is one, affix flags after '/' ignored) and the
// user file; a word is misspelled when it is not in the list. Suggestions are the listed words
// nearest by edit distance. Without a dictionary file no word is reported.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NetSpell.SpellChecker.Dictionary
{
    public class WordDictionary
    {
        readonly HashSet<string> words = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public string DictionaryFile { get; set; }
        public string DictionaryFolder { get; set; }
        public bool EnableUserFile { get; set; }
        public string UserFile { get; set; }
        public bool Initialized { get; private set; }

        public void Initialize()
        {
            words.Clear();
            string path = Path.Combine(DictionaryFolder ?? "", DictionaryFile ?? "");
            if (!string.IsNullOrEmpty(DictionaryFile) && File.Exists(path)) Read(path, true);
            if (EnableUserFile && !string.IsNullOrEmpty(UserFile) && File.Exists(UserFile)) Read(UserFile, false);
            Initialized = words.Count > 0;
        }

        void Read(string path, bool sections)
        {
            var lines = File.ReadAllLines(path);
            bool inWords = !sections || !lines.Any(l => l.Trim() == "[Words]");
            foreach (var raw in lines)
            {
                string l = raw.Trim();
                if (l.StartsWith("[")) { inWords = l == "[Words]"; continue; }
                if (!inWords || l.Length == 0) continue;
                int slash = l.IndexOf('/');
                words.Add(slash >= 0 ? l.Substring(0, slash) : l);
            }
        }

        public bool Contains(string word) => words.Contains(word);
        internal IEnumerable<string> Words => words;

        /// <summary>Adds a word, and writes it to the user file where that is enabled.</summary>
        public void Add(string word)
        {
            if (!words.Add(word)) return;
            Initialized = true;
            if (EnableUserFile && !string.IsNullOrEmpty(UserFile))
                File.AppendAllText(UserFile, word + Environment.NewLine);
        }
    }
}

namespace NetSpell.SpellChecker
{
    using NetSpell.SpellChecker.Dictionary;

    public class SpellingEventArgs : EventArgs
    {
        public SpellingEventArgs(string word, int wordIndex, int textIndex) { }
    }

    public delegate void MisspelledWordEventHandler(object sender, SpellingEventArgs e);
    public delegate void DoubledWordEventHandler(object sender, SpellingEventArgs e);

    public class Spelling
    {
        public enum SuggestionEnum { PhoneticNearMiss, NearMiss, Phonetic }

        public WordDictionary Dictionary { get; set; }
        public bool ShowDialog { get; set; }
        public bool IgnoreAllCapsWords { get; set; }
        public bool IgnoreHtml { get; set; }
        public bool IgnoreWordsWithDigits { get; set; }
        public SuggestionEnum SuggestionMode { get; set; }
        public int MaxSuggestions { get; set; } = 25;
        public ArrayList Suggestions { get; } = new ArrayList();

        public event MisspelledWordEventHandler MisspelledWord;
        public event EventHandler EndOfText;
        public event DoubledWordEventHandler DoubledWord;

        /// <summary>True when the word is misspelled (and raises MisspelledWord).</summary>
        public bool SpellCheck(string word)
        {
            if (Dictionary == null || !Dictionary.Initialized || string.IsNullOrEmpty(word)) return false;
            if (IgnoreAllCapsWords && word.Any(char.IsLetter) && word.Where(char.IsLetter).All(char.IsUpper)) return false;
            if (IgnoreWordsWithDigits && word.Any(char.IsDigit)) return false;
            if (IgnoreHtml && word.StartsWith("<") && word.EndsWith(">")) return false;
            if (Dictionary.Contains(word)) return false;
            MisspelledWord?.Invoke(this, new SpellingEventArgs(word, 0, 0));
            return true;
        }

        /// <summary>Fills Suggestions with the dictionary words nearest to the word.</summary>
        public void Suggest(string word)
        {
            Suggestions.Clear();
            if (Dictionary == null || string.IsNullOrEmpty(word)) return;
            foreach (var w in Dictionary.Words
                .Select(w => new { w, d = Distance(word.ToLowerInvariant(), w.ToLowerInvariant()) })
                .Where(x => x.d <= 2).OrderBy(x => x.d).ThenBy(x => x.w, StringComparer.OrdinalIgnoreCase)
                .Take(MaxSuggestions))
                Suggestions.Add(w.w);
        }

        static int Distance(string a, string b)
        {
            var d = new int[a.Length + 1, b.Length + 1];
            for (int i = 0; i <= a.Length; i++) d[i, 0] = i;
            for (int j = 0; j <= b.Length; j++) d[0, j] = j;
            for (int i = 1; i <= a.Length; i++)
                for (int j = 1; j <= b.Length; j++)
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
            return d[a.Length, b.Length];
        }
    }
}

namespace NetSpell.SpellChecker.Compound
{
    /// <summary>The namespace is imported (CommandRunCommand.cs) but nothing in it is called.</summary>
    public class CompoundNamespace { }
}
