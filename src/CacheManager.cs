/*
 * Stores and loads PNG textures as files under Application.temporaryCachePath, with one subfolder
 * per category and one file per name, and can apply an age limit when reading.
 */
using System;
using System.IO;
using UnityEngine;

public class CacheManager {
	
	// ~~ Paths
	static string PathForCategory(string category) {
		string cachePath = Application.temporaryCachePath;
		return Path.Combine(cachePath, category);
	}
	
	static string PathForName(string name, string category) {
		return Path.Combine(PathForCategory(category), name);
	}
	
	// ~~ Textures
	public static Texture2D textureNamed(string name, string category, uint ttl = 0) {
		Texture2D texture = null;
		string path = PathForName(name, category);
		
		if(File.Exists(path)) {
			bool expired = false;
			
			// A ttl of 0 means the entry never expires. Otherwise a file older than ttl seconds
			// since its creation is deleted and null is returned.
			if(ttl > 0) {
				FileInfo info = new FileInfo(path);
				double age = (DateTime.UtcNow - info.CreationTimeUtc).TotalSeconds;
				
				if(age > ttl) {
					File.Delete(path);
					expired = true;
				}
			}
			
			if(!expired) {
				using(FileStream stream = new FileStream(path, FileMode.Open)) {
					using(BinaryReader reader = new BinaryReader(stream)) {
						// LoadImage replaces the 2x2 size with the decoded image's dimensions.
						texture = new Texture2D(2, 2);
						byte[] bytes = reader.ReadBytes((int)reader.BaseStream.Length);
						texture.LoadImage(bytes);
					}
				}
			}
		}
		
		return texture;
	}
	
	public static void setTextureNamed(Texture2D texture, string name, string category) {
		string directory = PathForCategory(category);
		string path = PathForName(name, category);
		byte[] bytes = texture.EncodeToPNG();
		
		if(!Directory.Exists(directory)) {
			Directory.CreateDirectory(directory);
		}
		
		// FileMode.Create overwrites any existing entry with the same name.
		using(FileStream stream = new FileStream(path, FileMode.Create)) {
			using(BinaryWriter writer = new BinaryWriter(stream)) {
				writer.Write(bytes);
			}
		}
	}
}
