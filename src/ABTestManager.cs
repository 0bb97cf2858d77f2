/*
 * Assigns the player to one bucket in each A/B test listed in the ABTests JSON resource and keeps
 * the choice in local storage under "abt:" plus the test name. The test list is parsed once, on
 * first use. A bucket lookup reads the stored letter. If none is stored, a letter is drawn at
 * random, or set to 'a' for a new-users-only test outside the first session, and then stored;
 * drawn letters are also logged to analytics. Buckets are letters from 'a', and each letter names
 * the entry at its position in the buckets array.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

public class ABTestManager {
	[JsonObject]
	internal class ABTest {
		[JsonProperty]
		public string name;
		
		[JsonProperty]
		public string shortName;
		
		[JsonProperty]
		public string[] buckets;
		
		[JsonProperty]
		public string useBucket;
		
		[JsonProperty]
		public bool newUsersOnly;
		
		public string NameForBucket(char bucket) {
			int index = bucket - 'a';
			return buckets[index];
		}
	}
	
	static List<ABTest> s_tests;
	
	static List<ABTest> tests {
		get {
			if(s_tests == null) {
				Object testJSON = Resources.Load("ABTests");
				TextAsset asset = testJSON as TextAsset;
				
				if(testJSON == null) {
					Debug.LogError("Could not load ABTests");
				}
				
				s_tests = JsonConvert.DeserializeObject<List<ABTest>>(asset.text);
			}
			return s_tests;
		}
	}
	
	static string[] s_suffixesForEvents;

	/// <summary>
	/// Built once and cached, and this class does not rebuild it. Reading it assigns and stores a
	/// bucket for every test that has none yet. A test with shortName "xp" in bucket 'b' yields
	/// "xp_b".
	/// </summary>
	public static string[] SuffixesForEvents {
		get {
			if(s_suffixesForEvents == null) {
				List<string> strings = new List<string>();
				foreach(ABTest test in tests) {
					strings.Add(test.shortName + "_" + BucketForTest(test));
				}
				s_suffixesForEvents = strings.ToArray();
			}
			return s_suffixesForEvents;
		}
	}
	
	static ABTest TestNamed(string name) {
		foreach(ABTest test in tests) {
			if(test.name == name) {
				return test;
			}
		}
		return null;
	}
	
	/// <summary>
	/// A useBucket value overrides the stored assignment without changing it. An unknown test name
	/// gets 'a'.
	/// </summary>
	public static char GetTestBucket(string testName) {
		ABTest test = TestNamed(testName);
		if(test != null) {
			if(test.useBucket != null) {
				return test.useBucket[0];
			} else {
				return BucketForTest(test);
			}
		} else {
			return 'a';
		}
	}
	
	/// <summary>
	/// Reads the stored letter even when useBucket overrides it. The value can be null while the
	/// method returns true, if no bucket has been stored yet.
	/// </summary>
	public static bool GetOriginalTestBucket(string testName, out string value) {
		ABTest test = TestNamed(testName);
		if(test == null) {
			value = null;
			return false;
		} else {
			string key = "abt:" + test.name;
			value = (string)StorageManager.LocalValue(key);
			return true;
		}
		
	}
	
	static char BucketForTest(ABTest test) {
		char bucket;
		string key = "abt:" + test.name;
		string testBucket = null;
		testBucket = (string)StorageManager.LocalValue(key);
		if(testBucket == null) {
			if(!test.newUsersOnly || (test.newUsersOnly && SessionManager.IsFirstSession)) {
				// The int overload of Range excludes its upper bound, so three buckets give 'a',
				// 'b' or 'c'.
				bucket = (char)('a' + UnityEngine.Random.Range(0, test.buckets.Length));
				AnalyticsManager.Log_ABTestStart(test.name, test.NameForBucket(bucket));
			} else {
				bucket ='a';
			}
			
			SetBucketForTest(test, bucket);
			return bucket;
		} else {
			bucket = testBucket[0];
			return bucket;
		}
	}
	
	static void SetBucketForTest(ABTest test, char bucket) {
		StorageManager.SetLocalValue("abt:" + test.name, bucket.ToString());
	}
	
	public static void MoveToNextBucket(string testName) {
		ABTest test = TestNamed(testName);
		int index = BucketForTest(test) - 'a';
		// Starts from the current bucket, which may first be assigned by this call. With three
		// buckets, 'c' is index 2 and wraps to 0, giving 'a'.
		index = (index + 1) % test.buckets.Length;
		SetBucketForTest(test, (char)('a' + index));
	}

	public static List<string> testNames {
		get {
			List<string> testNames = new List<string>();
			
			foreach(ABTestManager.ABTest test in tests) {
				testNames.Add(test.name);
			}
			
			return testNames;
		}
	}
}
