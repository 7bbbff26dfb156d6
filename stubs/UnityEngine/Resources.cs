// Stand-in for Unity's Resources and TextAsset: Load<TextAsset>("x") reads Assets/Resources/x.* as text,
// Load<Sprite>("x") decodes the image file Assets/Resources/x.* (PNG) into a sprite of the whole texture.
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			var dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
			if (typeof(T) != typeof(TextAsset) && typeof(T) != typeof(Sprite) || !Directory.Exists(dir))
				return null;
			var file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault();
			if (file == null)
				return null;
			if (typeof(T) == typeof(TextAsset))
				return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			var tex = new Texture2D(0, 0);
			if (!ImageConversion.LoadImage(tex, File.ReadAllBytes(file)))
				return null;
			var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			sprite.name = Path.GetFileName(path);
			return (T)(Object)sprite;
		}
	}

	public class TextAsset : Object
	{
		readonly string _text;

		public TextAsset(string text) { _text = text; }

		public string text { get { return _text; } }
	}
}
