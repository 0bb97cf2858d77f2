using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Support
{
	/// <summary>
	/// Starts the game as the host does and runs frames; errors logged by the game are kept.
	/// </summary>
	public static class TestGame
	{
		public static readonly List<string> Errors = new List<string>();

		public static AppController Boot()
		{
			Application.logMessageReceived += (message, stackTrace, type) =>
			{
				if (type == LogType.Error || type == LogType.Exception)
				{
					Errors.Add(message);
				}
			};
			return Launcher.CreateFirstScene();
		}

		/// <summary>
		/// Runs frames until done() holds; fails the test when it never does.
		/// </summary>
		public static void RunUntil(Func<bool> done, int maxFrames = 3000)
		{
			Assert.True(EngineHost.RunUntil(done, maxFrames), "The condition did not come true within " + maxFrames + " frames.");
		}
	}
}
