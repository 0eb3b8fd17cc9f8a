/*
 * Stores user settings in a key-value Hashtable saved as JSON in settings.txt under Unity's
 * persistent data path. Each getter and setter first loads the file once into the static table, or
 * starts empty when there is no file, and each setter rewrites the whole file at once. Getters
 * convert the stored value to the asked type and return the given default when the key is missing.
 */
using System.IO;
using UnityEngine;
using System.Collections;

public class UserPrefs {	
	public static bool Exists() {
		return File.Exists(filePath);
	}
	
	static string filePath = Application.persistentDataPath + "/settings.txt";
	/// <summary>
	/// Overwrites any stored values for these keys, and each call rewrites the file, so the file is
	/// written six times.
	/// </summary>
	public static void InitDefaultPrefs() {
		SetString("Language", "English");
		SetInt("Intro Video", 1);
		SetInt("Music", 1);
		SetInt("Sound Effects", 1);
		SetInt("Ambient Sounds", 1);
		SetFloat("MasterVolume", 1f);
	}
	
	// Hashtable of key => value pairs
	static Hashtable _prefs;
	
	public static bool HasKey(string key) {
		InitUserPrefs();
		// A missing key and a key stored with a null value both count as absent.
		return _prefs[key] != null;
	}
	
	public static string GetString(string key, string defaultValue="") {
		InitUserPrefs();
		object val = _prefs[key];
		return val == null ? defaultValue : System.Convert.ToString(val);
	}
	
	public static int GetInt(string key, int defaultValue=0) {
		InitUserPrefs();
		object val = _prefs[key];
		// Converts whatever type the stored value has, such as a number read back from the JSON
		// file.
		return val == null ? defaultValue : System.Convert.ToInt32(val);
	}
	
	public static float GetFloat(string key, float defaultValue=0) {
		InitUserPrefs();
		object val = _prefs[key];
		return val == null ? defaultValue : System.Convert.ToSingle(val);
	}
	
	public static void SetString(string key, string value) {
		InitUserPrefs();
		_prefs[key] = value;
		WriteUserPrefs();
	}
	
	public static void SetInt(string key, int value) {
		InitUserPrefs();
		_prefs[key] = value;
		WriteUserPrefs();
	}
	
	public static void SetFloat(string key, float value) {
		InitUserPrefs();
		_prefs[key] = value;
		WriteUserPrefs();
	}
	
	private static void WriteUserPrefs() {
		// FileMode.Create empties an existing file before the whole table is written again.
		FileStream fs = File.Open (filePath, FileMode.Create);
		StreamWriter sw = new StreamWriter(fs);
		sw.WriteLine(JSON.JsonEncode(_prefs));
		sw.Close();
		fs.Close();
	}
	
	private static void InitUserPrefs() {
		if (_prefs == null) {
			GetUserPrefs();
		}
	}
	
	private static void GetUserPrefs() {
		// With no file, prefs start empty and nothing is written until the first setter call.
		if (!File.Exists (filePath)) {
			// create new Hashtable
			_prefs = new Hashtable();	
			return;
		}
		
		FileStream fs = File.Open (filePath, FileMode.Open);
		if (fs == null) {
			// this shouldn't happen, but if it does, start with empty prefs.
			_prefs = new Hashtable();
			return;
		}
		
		// Read the file
		StreamReader sr = new StreamReader(fs);
		string fileContents = sr.ReadToEnd();
		// A file cut short or not holding an object gives empty prefs too.
		_prefs = JSON.JsonDecode(fileContents) as Hashtable ?? new Hashtable();
		sr.Close();
		fs.Close();
	}
}
