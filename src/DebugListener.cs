/*
 * Collects Unity log messages into a bounded in-memory list for an on-screen debug console. Start
 * subscribes only when AppController.IsDebug is true and creates the list then. HandleLog wraps
 * each message in rich-text color tags, appends it, drops the oldest entries until the total
 * length is at most 10000 characters, and raises onNewLogEntry. Console joins the entries one per
 * line.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;

public class DebugListener {
	private static List<string> loggedStatements;
	private static int characterCount = 0;
	private static StringBuilder sb = new StringBuilder();

	public static event Action onNewLogEntry;

	public static void Start() {
		if (AppController.IsDebug) {
			loggedStatements = new List<string>();
			// Stop unsubscribes but keeps the collected entries.
			Application.logMessageReceived += HandleLog;
		}
	}

	public static void Stop() {
		Application.logMessageReceived -= HandleLog;
	}

	private static void HandleLog(string message, string stackTrace, LogType type) {
		string text = null;

		switch(type) {
		case LogType.Assert:
		case LogType.Error:
		case LogType.Exception:
			// Only these three levels carry the stack trace; warnings and info keep just the
			// message.
			text = string.Format("<color=red>ERROR: {0}\n{1}</color>", message, stackTrace);
			break;

		case LogType.Warning:
			text = string.Format("<color=yellow>WARNING: {0}</color>", message);
			break;

		case LogType.Log:
			text = string.Format("<color=white>INFO: {0}</color>", message);
			break;
		}

		loggedStatements.Add(text);
		characterCount += text.Length;

		// Example: 9900 stored plus a 300-character entry gives 10200; dropping a 250-character
		// oldest entry leaves 9950. A single entry over 10000 is itself removed, which leaves the
		// list empty.
		while (characterCount > 10000) {
			characterCount = characterCount - loggedStatements[0].Length;
			loggedStatements.RemoveAt(0);
		}

		if (onNewLogEntry != null) {
			onNewLogEntry();
		}
	}

	public static void Clear() {
		loggedStatements.Clear();
		characterCount = 0;
	}

	public static string Console {
		get {
			// The shared builder is emptied and reused on each read rather than allocated anew.
			sb.Length = 0;
			foreach (var text in loggedStatements) {
				sb.AppendLine(text);
			}

			return sb.ToString();
		}
	}
}
