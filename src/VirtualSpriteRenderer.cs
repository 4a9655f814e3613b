/*
 * Takes a snapshot of a SpriteRenderer's sprite, sorting, flip, color and material values and
 * holds them as plain fields, with no renderer component.
 */
using UnityEngine;

public class VirtualSpriteRenderer
{
    public Sprite sprite;

    public int sortingLayerID;
    public string sortingLayerName = string.Empty;
    public int sortingOrder;

    public Color color;

    public Material material;

    public bool flipX;
    public bool flipY;

    public VirtualSpriteRenderer(SpriteRenderer spriteRenderer)
    {
        sprite = spriteRenderer.sprite;

        sortingLayerID = spriteRenderer.sortingLayerID;
        sortingLayerName = spriteRenderer.sortingLayerName;
        sortingOrder = spriteRenderer.sortingOrder;

        flipX = spriteRenderer.flipX;
        flipY = spriteRenderer.flipY;

        // Builds a new Material from the shared one, so changes to this copy do not reach the
        // renderer's shared material.
        material = new Material(spriteRenderer.sharedMaterial);
        color = spriteRenderer.color;
    }
}
