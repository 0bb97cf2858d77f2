// Stand-in for Fabric Crashlytics (Fabric.Crashlytics.Crashlytics): a requested test crash is logged and
// counted, and the process goes on.
using UnityEngine;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		public static void Crash()
		{
			StandInLog.CrashRequests++;
			Debug.Log("Crashlytics: Crash() requested; the process is not crashed.");
		}
	}

	// Stand-in only (not an SDK member): how many crashes were requested, for tests to read.
	public static class StandInLog
	{
		public static int CrashRequests;
	}
}
