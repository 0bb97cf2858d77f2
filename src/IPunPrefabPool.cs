/*
 * Pool contract: create a GameObject for a prefab id at a pose, and take one back.
 */
using UnityEngine;
public interface IPunPrefabPool
{
	GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

	void Destroy(GameObject gameObject);
}
