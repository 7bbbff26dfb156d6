/*
 * Converts objects to and from XML text with XmlSerializer and reads or writes them as files.
 * LoadFile returns a new default-constructed T when the file is missing or empty, and otherwise
 * deserializes its text.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

public class XmlUtils
{
	public static string SerializeObject<T>(T data)
	{
		StringWriter stringWriter = new StringWriter();
		new XmlSerializer(typeof(T)).Serialize(stringWriter, data);
		return stringWriter.ToString();
	}

	public static T DeserializeObject<T>(string strData) where T : class
	{
		StringReader textReader = new StringReader(strData);
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
		// DTDs are ignored and there is no resolver, so external references in the text are never
		// fetched.
		XmlReader xmlReader = XmlReader.Create(textReader, new XmlReaderSettings
		{
			DtdProcessing = DtdProcessing.Ignore,
			XmlResolver = null
		});
		return xmlSerializer.Deserialize(xmlReader) as T;
	}

	public static string LoadFileTxt(string filePath)
	{
		if (File.Exists(filePath))
		{
			return File.ReadAllText(filePath);
		}
		// A missing file and an empty file both give an empty string, which LoadFile treats alike.
		return string.Empty;
	}

	public static T LoadFile<T>(string filePath) where T : class, new()
	{
		string text = LoadFileTxt(filePath);
		if (string.IsNullOrEmpty(text))
		{
			return Activator.CreateInstance<T>();
		}
		return DeserializeObject<T>(text);
	}

	public static void SaveFile<T>(string filePath, T data) where T : class
	{
		string contents = SerializeObject(data);
		// WriteAllText replaces any existing file.
		File.WriteAllText(filePath, contents);
	}
}
