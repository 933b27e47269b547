/*
 * Keeps key=value settings in a file named Config.ini in the folder above Application.dataPath;
 * the file is loaded once in Awake and fully rewritten on every Set. Comment lines and unparsable
 * lines are kept under synthetic keys, so a save writes them back as raw text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ConfigFile : Singleton<ConfigFile> {

	public ConfigFile() {
	}

	/// <summary>
	/// Real keys map to values; keys starting with # map to a whole raw line.
	/// </summary>
	private Dictionary<string, string> myConfig;
	private string iniPath;
	private string iniFile;
	private int myKeyValue;
	
	protected override void Awake() {
		base.Awake();
		if (Singleton<ConfigFile>.instance == this) {
			DontDestroyOnLoad(gameObject);
		} else
			Destroy(gameObject);
		
		myConfig = new Dictionary<string, string>();
		Load();
	}
	
	private void Save(){
		if (File.Exists(iniPath + iniFile)) {
			File.Delete(iniPath + iniFile);
		}
		
		StreamWriter myStreamWriter = File.CreateText (iniPath + iniFile);
		
		foreach (KeyValuePair<string, string> Entry in myConfig){
			string DataString = "";
			// Keys beginning with # are written as their value alone, including any such key
			// passed to Set.
			if (Entry.Key.StartsWith ("#")){
				DataString = Entry.Value;
			} else {
				DataString = Entry.Key + "=" + Entry.Value;
			}
			myStreamWriter.WriteLine (DataString);
		}
		myStreamWriter.Close ();
	}
	
	/// <summary>
	/// A missing key gives an empty string, the same result as a key set to empty.
	/// </summary>
	public string Get(string key) {
		if (myConfig.ContainsKey(key)) {
			return myConfig[key];
		}
		return string.Empty;
	}
	
	public void Set(string key, string value) {
		if (myConfig.ContainsKey(key)) {
			myConfig[key] = value;
		} else {
			myConfig.Add(key,value);
		}
		
		Save ();
	}
	
	private void Load() {
		// Cutting at the last slash drops the final folder, so a dataPath of /x/y/Data gives /x/y.
		iniPath = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/"));
		iniFile = "/Config.ini";
		if (File.Exists(iniPath + iniFile)) {
			myKeyValue = 0;
			myConfig.Clear ();
			string[] readText = File.ReadAllLines(iniPath + iniFile);
			foreach (string configLine in readText)
			{
				if (configLine.StartsWith ("#")){
					//Find a comment
					myConfig.Add("#" + myKeyValue.ToString(), configLine);
					myKeyValue++;
				} else {
					// Only lines with exactly one = count as pairs: a=1 stores key a, while a=b=c
					// and blank lines become raw #n entries. A repeated key keeps its last value,
					// and keys and values are not trimmed.
					string[] configPair = configLine.Split(new char[]{'='});
					if (configPair.Length == 2){
						//Parse this right into the dictionary
						myConfig[configPair[0]] = configPair[1];
					} else {
						//Invalid option, but might be empty so we add it anyway to preserve the way the person edited it.
						myConfig.Add("#" + myKeyValue.ToString(), configLine);
						myKeyValue++;
					}
				}
			}
		}
	}
}
