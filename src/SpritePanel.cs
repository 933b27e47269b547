/*
 * Serializable pair of a sprite and a hidden string path.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SpritePanel
{
    public Sprite panelImage = null;
    [HideInInspector]
    public string imagePath = string.Empty;
}
