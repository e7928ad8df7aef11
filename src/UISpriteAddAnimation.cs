/*
 * Copies colorTint onto the sibling UISprite every frame, in edit mode too, so animating colorTint
 * animates the sprite.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UISprite))]
public class UISpriteAddAnimation : MonoBehaviour
{
    public Color colorTint;
    UISprite uISprite ;

    void Awake()
    {
        uISprite = GetComponent<UISprite>();
    }

    void Update()
    {
        uISprite.color = colorTint;
    }
}
