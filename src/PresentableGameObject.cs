using UnityEngine;

/// <summary>
/// Base MonoBehaviour class for all common game objects.
/// </summary>
public class PresentableGameObject : MonoBehaviour
{
	// Static convenience method to quickly show a prefab by just it's class name.
	protected static T LoadPrefab<T>() where T : MonoBehaviour
	{
		// Looks in Prefabs first, then Prefabs/Dialogs; returns null when neither path holds a
		// prefab or the prefab lacks a T component.
		var component = LoadPrefab<T>("Prefabs/" + typeof(T).Name);

		if (component == null)
		{
			// Try a dialog.
			component = LoadPrefab<T>("Prefabs/Dialogs/" + typeof(T).Name);
		}

		return component;
	}

	// Static convenience method to quickly show a prefab given a prefabPath and class name.
	protected static T LoadPrefab<T>(string prefabPath) where T : MonoBehaviour
	{
		// Returns null when no prefab exists at the path, so callers that dereference the result
		// fail there.
		var prefab = Resources.Load<GameObject>(prefabPath);
		if (prefab == null)
		{
			return null;
		}

		var go = Instantiate(prefab);
		return go.GetComponent<T>();
	}

	// Release a prefab that was loaded but not shown, such as one from an asset bundle.
	public void Unload()
	{
		Destroy(gameObject);
	}

	// Remove and destroy this PresentableGameObject/
	public virtual void Dismiss()
	{
		// Observers are removed before destruction so no notification reaches a destroyed object.
		NotificationManager.RemoveObserver(this);
		DestroyObject(gameObject);
	}
}
