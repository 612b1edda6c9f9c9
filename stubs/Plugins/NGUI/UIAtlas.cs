// Stand-in for NGUI 2's UIAtlas: the sprite sheet a UISprite draws from; holds its sprites' names.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public List<string> spriteList = new List<string>();
}
