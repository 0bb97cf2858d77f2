/*
 * Keeps one static pool per registered type, keyed by the type argument. Each pool has an
 * allocator that creates objects and a cleanup action that runs when they are returned.
 * RegisterPool must be called for a type before Get or Release, because both index the dictionary
 * directly and a missing key throws KeyNotFoundException. Per-pool counters of allocations, reuses
 * and releases feed DumpPoolStats.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;



public class ObjectPool
{
	private class PoolDefinition
	{
		public Func<object> Allocator;
		public Action<object> Cleanup;

		public List<object> pooledObjects;

		public int allocations;
		public int releases;
		public int reuses;
	}
	
	private static Dictionary<Type, PoolDefinition> pools = new Dictionary<Type, PoolDefinition>();



	public static void RegisterPool<T>(Func<object> Allocator, Action<object> Cleanup)
	{
		PoolDefinition poolDef = new PoolDefinition();
		poolDef.Allocator = Allocator;
		poolDef.Cleanup = Cleanup;
		poolDef.pooledObjects = new List<object>();

		// Registering the same type again replaces its pool, discarding any pooled objects and
		// resetting its counters.
		pools[typeof(T)] = poolDef;
	}
	
	public static T GetPooledObject<T>()
	{
		T retVal = default(T);
		
		PoolDefinition poolDef = pools[typeof(T)];
		if (poolDef.pooledObjects.Count > 0)
		{
			// Last in, first out: the most recently released object is reused first.
			retVal = (T)poolDef.pooledObjects[poolDef.pooledObjects.Count-1];
			poolDef.pooledObjects.RemoveAt(poolDef.pooledObjects.Count-1);
			poolDef.reuses++;
		}
		
		// Allocates when the pool is empty, and also when the popped entry is null, which then
		// counts as both a reuse and an allocation.
		if (retVal == null)
		{
			retVal = (T)poolDef.Allocator();
			poolDef.allocations++;
		}
		return retVal;
	}

	public static void ReleasePooledObject<T>(T o)
	{
		PoolDefinition poolDef = pools[typeof(T)];
		// Cleanup runs before the object goes back into the list. Nothing checks for duplicates,
		// so releasing the same object twice stores it twice.
		poolDef.Cleanup(o);
		poolDef.releases++;
		
		poolDef.pooledObjects.Add(o);
	}

	public static void DumpPoolStats()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("ObjectPool Statistics:");
		if (ObjectPool.pools.Keys.Count == 0)
		{
			sb.AppendLine("  No registered object pools");
		}
		else
		{
			foreach (Type t in ObjectPool.pools.Keys)
			{
				PoolDefinition def = ObjectPool.pools[t];
				sb.AppendFormat("  {0}: allocs: {1}; reuses: {2}; releases: {3}\n", t.ToString(), def.allocations, def.reuses, def.releases);
			}
		}
		Debug.Log(sb.ToString());
	}
}
