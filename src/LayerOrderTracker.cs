/// <summary>
/// Hands out increasing sorting orders, so that whatever is shown later draws above what was
/// shown before it.
/// </summary>
public static class LayerOrderTracker
{
	private static int lastOrderInLayer = 0;

	public static int NextOrderInLayer
	{
		get { return ++lastOrderInLayer; }
	}
}
