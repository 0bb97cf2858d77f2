// Stand-in for the UI-effects plugin's Gradient component (UIEffects.Gradient): holds the two vertex colours.
using UnityEngine;

namespace UIEffects
{
	public class Gradient : MonoBehaviour
	{
		public Color vertex1;
		public Color vertex2;
	}
}
