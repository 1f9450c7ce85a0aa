using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Writes every message the game logs to a file under the persistent data folder while it is
/// enabled, so a bug report can attach it.
/// </summary>
public class DebugLogger : MonoBehaviour
{
	private const string FILE_NAME = "LogFileInformation.txt";

	public static DebugLogger instance { get; private set; }

	private readonly object _lock = new object();

	/// <summary>
	/// True while a logger is enabled and writing its file.
	/// </summary>
	public static bool IsActive()
	{
		return instance != null && instance.isActiveAndEnabled;
	}

	public string GetPath()
	{
		return Path.Combine(Application.persistentDataPath, FILE_NAME);
	}

	void Awake()
	{
		instance = this;
	}

	void OnEnable()
	{
		lock (_lock)
		{
			File.WriteAllText(GetPath(), string.Empty);
		}
		Application.logMessageReceivedThreaded += OnLogMessage;
	}

	void OnDisable()
	{
		Application.logMessageReceivedThreaded -= OnLogMessage;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	private void OnLogMessage(string condition, string stackTrace, LogType type)
	{
		string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}{3}", DateTime.Now, type, condition, Environment.NewLine);
		if (type == LogType.Exception || type == LogType.Error)
		{
			line += stackTrace + Environment.NewLine;
		}

		lock (_lock)
		{
			File.AppendAllText(GetPath(), line);
		}
	}
}
