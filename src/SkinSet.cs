/*
 * Serializable set of one theme's looks: bg, block colour and sprite, knob, psTexture, road and
 * shadow.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SkinSet
{
    public Image bg;
    public Color blockColor;
    public Sprite blockSprite;
    public Sprite knob;
    public Texture psTexture;
    public Texture road;
    public Color roadColor;
    public Sprite shadowSprite;
}
