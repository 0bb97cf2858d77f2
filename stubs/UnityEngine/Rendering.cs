// Stand-in for the engine's rendering types (UnityEngine): textures, sprites, materials, renderers,
// canvases and the animator, kept as plain data (nothing is drawn or animated).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		byte[] m_Data;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public int width { get; private set; }
		public int height { get; private set; }

		// Keeps the encoded bytes and takes the size from a PNG or JPEG header; other data is refused.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24)
				return false;
			m_Data = data;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF)
				{
					byte marker = data[i + 1];
					int length = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						height = (data[i + 5] << 8) | data[i + 6];
						width = (data[i + 7] << 8) | data[i + 8];
						return true;
					}
					i += 2 + length;
				}
			}
			return false;
		}

		// There is no screen to read: the texture keeps what it had.
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply()
		{
		}

		// There is no image codec here: the bytes last loaded are handed back as they are.
		public byte[] EncodeToPNG()
		{
			return m_Data ?? new byte[0];
		}

		public byte[] EncodeToJPG()
		{
			return m_Data ?? new byte[0];
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, m_Name = "" };
		}
	}

	public class Material : Object
	{
		// Nothing is drawn, so the offset is not kept.
		public void SetTextureOffset(string name, Vector2 value)
		{
		}
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material[] materials { get; set; } = new Material[0];
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public sealed class CanvasRenderer : Component
	{
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public Camera worldCamera { get; set; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public bool interactable { get; set; } = true;
	}

	// Parameters are kept; no animation plays, so state machine behaviours are never entered.
	public class Animator : Behaviour
	{
		Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

		internal override void OnCloned()
		{
			m_Parameters = new Dictionary<string, object>(m_Parameters);
		}

		public void SetTrigger(string name)
		{
			m_Parameters[name] = true;
		}

		public void SetBool(string name, bool value)
		{
			m_Parameters[name] = value;
		}
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; internal set; }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	// No sound is played; Play only marks the source as playing.
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = clip != null;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1f;
	}
}
