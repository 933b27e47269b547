/*
 * Binds named actions to keys and calls each action's callback when its key is pressed. Awake
 * registers two actions with default keys Q and W bound to FocusInterfaceManager methods, or with
 * null callbacks if that fails. DoWindowsConfig then lets the config file override each key.
 * Update polls every configured key each frame and invokes the callbacks that are not null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KeyboardInput : Singleton<KeyboardInput>
{
	public delegate void KeyPress();

	public const string RESOURCE_KEY = "ActivateMeter";

	public const string MAGIC_KEY = "ActivateMagic";

	public const string SOFT_KEY = "InnerHealing";

	public const string HARD_KEY = "KiFist";

	private Dictionary<string, KeyPress> KeyMappings = new Dictionary<string, KeyPress>();

	private Dictionary<string, KeyCode> ConfigMappings = new Dictionary<string, KeyCode>();

	protected override void Awake()
	{
		base.Awake();
		try
		{
			AddMapping("ActivateMeter", Singleton<FocusInterfaceManager>.Instance.ResourceButtonClicked, KeyCode.Q);
			AddMapping("ActivateMagic", Singleton<FocusInterfaceManager>.Instance.MagicClicked, KeyCode.W);
		}
		catch (Exception)
		{
			AddMapping("ActivateMeter", null, KeyCode.Q);
			AddMapping("ActivateMagic", null, KeyCode.W);
		}
		DoWindowsConfig();
	}

	private void AddMapping(string configKey, KeyPress function, KeyCode defaultKey)
	{
		// Dictionary.Add throws on a duplicate name, so each action can be registered only once.
		KeyMappings.Add(configKey, function);
		ConfigMappings.Add(configKey, defaultKey);
	}

	public string GetKey(string keyType)
	{
		// Throws KeyNotFoundException for a name that was never registered.
		return ConfigMappings[keyType].ToString();
	}

	private void DoWindowsConfig()
	{
		Dictionary<string, KeyCode> dictionary = new Dictionary<string, KeyCode>();
		foreach (KeyValuePair<string, KeyCode> ConfigMapping in ConfigMappings)
		{
			string text = Singleton<ConfigFile>.Instance.Get(ConfigMapping.Key);
			// An empty entry is filled in with the default key name.
			if (string.IsNullOrEmpty(text))
			{
				Singleton<ConfigFile>.Instance.Set(ConfigMapping.Key, ConfigMapping.Value.ToString());
				continue;
			}
			try
			{
				text = text.ToUpper();
				KeyCode keyCode = (KeyCode)Enum.Parse(typeof(KeyCode), text);
				// Only letters A–Z are accepted: 'e' is uppercased to E and written back as 'E',
				// while 'F1' parses but has its default restored.
				if (keyCode >= KeyCode.A && keyCode <= KeyCode.Z)
				{
					dictionary.Add(ConfigMapping.Key, keyCode);
					Singleton<ConfigFile>.Instance.Set(ConfigMapping.Key, text);
				}
				else
				{
					Singleton<ConfigFile>.Instance.Set(ConfigMapping.Key, ConfigMapping.Value.ToString());
				}
			}
			catch (ArgumentException)
			{
				Singleton<ConfigFile>.Instance.Set(ConfigMapping.Key, ConfigMapping.Value.ToString());
			}
		}
		// Overrides are applied after the loop because changing a dictionary while enumerating it
		// throws.
		foreach (KeyValuePair<string, KeyCode> item in dictionary)
		{
			ConfigMappings[item.Key] = item.Value;
		}
	}

	private void Update()
	{
		foreach (KeyValuePair<string, KeyCode> ConfigMapping in ConfigMappings)
		{
			if (Input.GetKeyDown(ConfigMapping.Value) && KeyMappings.ContainsKey(ConfigMapping.Key) && KeyMappings[ConfigMapping.Key] != null)
			{
				KeyMappings[ConfigMapping.Key]();
			}
		}
	}
}
