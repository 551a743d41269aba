/*
 * Finds sprites by name in a serialized list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 图集：按名字取精灵
/// </summary>
public class SpriteAtlas : MonoBehaviour
{
    public List<Sprite> Sprites = new List<Sprite>();

    public Sprite GetSprite(string name)
    {
        Sprite sp = Sprites.Find(s => s.name == name);
        // An unknown name gets a 4×4 white sprite under that name, cached so later calls return
        // it.
        if (sp == null)
        {
            sp = Sprite.Create(Texture2D.whiteTexture, new Rect(0, 0, 4, 4), Vector2.zero);
            sp.name = name;
            Sprites.Add(sp);
        }
        return sp;
    }
}
