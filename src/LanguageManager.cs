/*
 * Loads localized text from XML resource files into one dictionary per file and returns strings by
 * file name and key. A single lazily created instance is shared; callers set the file names, then
 * ChangeLanguage loads each file's asset for the chosen language and reads every data element's
 * name and value. GetValue only finds a file's dictionary once ChangeLanguage has loaded it.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class LanguageManager
{
	private string[] resourceFiles;
	private bool initialized = false;
	private static LanguageManager instance = null;
	public string language ="en";
	public string defaultLanguage = "en";
	private string xmlHeader= "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<root>";

	//language db
	private Dictionary<string, Dictionary<string, string> > textDataBase = new Dictionary<string,Dictionary<string, string>>();
	
	public static LanguageManager Instance
	{
		get
		{
			if( instance == null )
			{
				instance = new LanguageManager();
			}
			return instance;
		}
		
	}


	private LanguageManager()
	{

	}

	public bool IsInitialized
	{
		get
		{
			return initialized;
		}
	}

	public void SetResourceFiles(params string[] files)
	{
		resourceFiles = files;
	}

	private void LoadResources()
	{
		initialized = false;
		textDataBase.Clear();

		foreach(string file in resourceFiles)
		{
			// The asset name joins file and language, so file "menu" with language "de" loads
			// "menu.de".
			TextAsset textAsset = Resources.Load(file+"."+language) as TextAsset;
			textDataBase[file] = new Dictionary<string, string>();

			//use default language if this language does not have a (complete) language file
			if(textAsset == null)
			{
				Debug.Log("ERROR: Language file:"+language+" could not be found! - reverting to default language:"+defaultLanguage);
				// The fallback overwrites the language field itself, so the remaining files also
				// load in the default language.
				language = defaultLanguage;
				textAsset = Resources.Load(file+"."+language) as TextAsset;

			}

			//skip xml schema header
			int shift = "</xsd:schema>".Length;
			int headerLength = textAsset.text.IndexOf("</xsd:schema>");
			headerLength+=shift;
			// Keeps only the text after the schema's closing tag, which the declaration and root
			// opening are then put in front of.
			string xml = textAsset.text.Substring(headerLength);
			//insert required header
			xml = xmlHeader + xml;
			XmlReader reader = XmlReader.Create(new System.IO.StringReader(xml));

			ReadElements(reader, file);
		}

		initialized = true;
	}
	


	private void ReadElements(XmlReader reader, string database) {


		//read out all of the "data" elements
		while (reader.Read()) {
			

			XmlNodeType nodeType = reader.NodeType;
			if(nodeType == XmlNodeType.Element)
			{
				if(reader.Name == "data")
				{
					ReadData(reader, database);
				}
			}
		}
	}
	
	private void ReadData(XmlReader reader, string database) {
		// These placeholders are stored when the name attribute or the value element is missing.
		string name = "ERROR";
		string text = "ERROR";
		
		//read the name attribute
		if (reader.HasAttributes) {
			while (reader.MoveToNextAttribute()) {
				if (reader.Name == "name"){
					name = reader.Value;
				}
			}
		}
		
		reader.MoveToElement();
		
		//read the value element if it exists
		if (reader.ReadToDescendant("value"))
		{
			// When there are several value elements, the last one read is the one stored.
			do {
				//read value element content
				text = reader.ReadElementContentAsString();		
			} while (reader.ReadToNextSibling("value"));
		}
		
		// Dictionary.Add throws on a name repeated within one file.
		textDataBase[database].Add(name, text);
	}
	
	public string GetValue(string dictionary, string key)
	{
		string value;
		textDataBase[dictionary].TryGetValue(key, out value);

		// A missing key gives a readable message instead of null.
		if(value == null)
		{
			Debug.LogWarning("Translation not found: "+key + " in file " + dictionary + " <Language: " + language +">");
			return "Translation not found: "+key + " in file " + dictionary + " <Language: " + language +">";
		}


		return value;
	}

	public void ChangeLanguage(string language)
	{
		this.language = language;

		LoadResources();

		// The language is saved under "language" only after loading has finished.
		PlayerPrefs.SetString("language", language);
		PlayerPrefs.Save();
	}
}
