// Stand-in for Unity's Resources and TextAsset: Load<TextAsset>("x") reads Assets/Resources/x.* as text.
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			var dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
			if (typeof(T) != typeof(TextAsset) || !Directory.Exists(dir))
				return null;
			var file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault();
			if (file == null)
				return null;
			return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
		}
	}

	public class TextAsset : Object
	{
		readonly string _text;

		public TextAsset(string text) { _text = text; }

		public string text { get { return _text; } }
	}
}
