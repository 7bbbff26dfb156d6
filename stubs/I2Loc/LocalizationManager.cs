// Stand-in for I2 Localization's LocalizationManager: term translations read from the terms file
// Assets/Resources/I2Terms.txt (one "Term=Text" a line, "#" starts a comment, "\n" in a text is a line break).
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static Dictionary<string, string> _terms;

		static Dictionary<string, string> Terms
		{
			get
			{
				if (_terms == null)
					_terms = Load();
				return _terms;
			}
		}

		static Dictionary<string, string> Load()
		{
			var terms = new Dictionary<string, string>();
			var file = Resources.Load<TextAsset>("I2Terms");
			if (file == null)
			{
				Debug.LogError("I2: no terms file Assets/Resources/I2Terms.txt");
				return terms;
			}
			foreach (var raw in file.text.Split('\n'))
			{
				var line = raw.TrimEnd('\r');
				int eq = line.IndexOf('=');
				if (line.Length == 0 || line[0] == '#' || eq <= 0)
					continue;
				terms[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
			}
			return terms;
		}

		/// <summary>The term's text; a missing term is logged and reads as the term itself.</summary>
		public static string GetTermTranslation(string Term)
		{
			string text;
			if (Term != null && Terms.TryGetValue(Term, out text))
				return text;
			Debug.LogWarning("I2: missing term " + Term);
			return Term;
		}
	}
}
