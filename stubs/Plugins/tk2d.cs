// Stand-in for 2D Toolkit (tk2d, the 2D sprite plug-in): sprites keep the name of the sprite they
// show; a sprite collection is blank art that knows every sprite name it is asked for; text meshes
// keep their text; tk2dCamera hands on its camera.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionSize
{
	public float pixelsPerMeter;
	public static tk2dSpriteCollectionSize PixelsPerMeter(float pixelsPerMeter) { return new tk2dSpriteCollectionSize { pixelsPerMeter = pixelsPerMeter }; }
}

public class tk2dSpriteCollectionData : Object
{
	public List<string> spriteNames = new List<string>();

	// The blank collection every sprite uses unless it is given another.
	internal static readonly tk2dSpriteCollectionData shared = new tk2dSpriteCollectionData { name = "blank" };

	internal int IdOf(string spriteName)
	{
		int id = spriteNames.IndexOf(spriteName);
		if (id < 0) { spriteNames.Add(spriteName); id = spriteNames.Count - 1; }
		return id;
	}
	internal string NameOf(int id) { return id >= 0 && id < spriteNames.Count ? spriteNames[id] : ""; }

	public static tk2dSpriteCollectionData CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, string[] names, Rect[] regions, Vector2[] anchors)
	{
		tk2dSpriteCollectionData c = new tk2dSpriteCollectionData { name = texture == null ? "" : texture.name };
		c.spriteNames.AddRange(names);
		return c;
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData collection;
	public string spriteName = "";

	tk2dSpriteCollectionData Collection { get { return collection ?? tk2dSpriteCollectionData.shared; } }

	public int spriteId
	{
		get { return Collection.IdOf(spriteName); }
		set { spriteName = Collection.NameOf(value); }
	}
	public int GetSpriteIdByName(string name) { return Collection.IdOf(name); }
	public bool SetSprite(string spriteName) { this.spriteName = spriteName; return true; }
	public void SetSprite(tk2dSpriteCollectionData newCollection, int spriteId)
	{
		collection = newCollection;
		this.spriteId = spriteId;
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public int maxChars = 16;
	public void Commit() { }
}

public class tk2dCamera : MonoBehaviour
{
	public Camera ScreenCamera { get { return GetComponent<Camera>(); } }
}
