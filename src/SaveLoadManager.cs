/*
 * Stores each scenario twice: as JSON in PlayerPrefs under its own ID, listed in a string-array
 * index kept under "scenarios", and as a UTF-8 file at a path the caller gives. Other code reaches
 * the component through the static Instance. SaveScenario updates the entry and index, flushes
 * PlayerPrefs, then passes the same JSON to SaveData, which reports success or failure through the
 * callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class SaveLoadManager : MonoBehaviour
{
	private readonly string scenariosKey = "scenarios";

	public static SaveLoadManager Instance { get; private set; }

	/// <summary>
	/// The first instance is kept; a later duplicate destroys only its own component and leaves its
	/// GameObject alive.
	/// </summary>
	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(this);
		}
		else
		{
			Instance = this;
		}
	}

	private void Start()
	{
	}

	/// <summary>
	/// An index that was never written gives an empty list rather than null.
	/// </summary>
	public List<string> LoadSavedScenarios()
	{
		if (PlayerPrefs.HasKey(scenariosKey))
		{
			return PlayerPrefsX.GetStringArray(scenariosKey).ToList();
		}
		return new List<string>();
	}

	/// <summary>
	/// The scenario's own JSON entry is deleted only when an index exists; the ID is then removed
	/// from that index if present.
	/// </summary>
	public void DeleteScenarioID(string id)
	{
		if (PlayerPrefs.HasKey(scenariosKey))
		{
			PlayerPrefs.DeleteKey(id);
			List<string> list = PlayerPrefsX.GetStringArray(scenariosKey).ToList();
			if (list.Count > 0 && list.Contains(id))
			{
				list.Remove(id);
				PlayerPrefsX.SetStringArray(scenariosKey, list.ToArray());
			}
		}
	}

	public void SaveScenario(Scenario scenarioOnCreation, string localPath, Action<bool, string> callback)
	{
		string text = JsonUtility.ToJson(scenarioOnCreation);
		string scenarioID = scenarioOnCreation.scenarioID;
		List<string> list = new List<string>();
		PlayerPrefs.SetString(scenarioID, text);
		if (PlayerPrefs.HasKey(scenariosKey))
		{
			list = PlayerPrefsX.GetStringArray(scenariosKey).ToList();
		}
		// The Contains check keeps IDs unique, so re-saving a scenario overwrites its JSON without
		// growing the index: index [a, b] plus a save of "a" stays [a, b].
		if (!list.Contains(scenarioID))
		{
			list.Add(scenarioID);
		}
		PlayerPrefsX.SetStringArray(scenariosKey, list.ToArray());
		PlayerPrefs.Save();
		SaveData(localPath, text, callback);
	}

	public void SaveData(string localPath, string dataToSave, Action<bool, string> callback)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(dataToSave);
		// The folder is created before the try block, so an exception here reaches the caller
		// instead of the callback.
		if (!Directory.Exists(Path.GetDirectoryName(localPath)))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(localPath));
		}
		try
		{
			File.WriteAllBytes(localPath, bytes);
			if (Application.isEditor)
			{
				Debug.Log("Saved to: " + localPath.Replace("/", "\\"));
			}
			// Remembers the folder of the last successful save.
			PlayerPrefs.SetString("path", Path.GetDirectoryName(localPath));
		}
		catch (Exception ex)
		{
			if (Application.isEditor)
			{
				Debug.LogWarning("Failed To save to: " + localPath.Replace("/", "\\"));
				Debug.LogWarning("Error: " + ex.Message);
			}
			// On failure the callback gets false and the exception message.
			callback(false, ex.Message);
			return;
		}
		// The callback runs once, outside the try, so its own exception is not taken for a failed save.
		callback(true, "Saved to: " + localPath.Replace("/", "\\"));
	}
}
