/*
 * Scenery decoration placed on a terrain tile. Initialize picks a sprite from the biome's scenery
 * list, tints it and leaves it hidden. Show and Hide toggle the sprite renderer and the billboard
 * component together.
 */
using UnityEngine;

public class Scenery : MonoBehaviour
{
    public bool UseSceneryBillboard = false;
    public Biome CurrentBiome;
    public SpriteRenderer SceneryRenderer;
    public BillboardSprite BillboardSprite;

    private int PerlinValue = -1;
    private Color SceneryColor = Color.white;

    public void Initialize(int perlinValue, Biome biome, Color c)
    {
        this.PerlinValue = perlinValue;
        this.CurrentBiome = biome;
        SetSprite();
        SetColor(c);
        Hide();
    }

    public void SetSprite()
    {
        if (CurrentBiome.Scenery.Length == 0)
            return;
        // The stored noise value picks a sprite by modulo, so value 37 with 4 sprites selects
        // index 1. An empty list returns early and keeps whatever sprite was there.
        SceneryRenderer.sprite = CurrentBiome.Scenery[PerlinValue % CurrentBiome.Scenery.Length];
    }

    public void SetColor(Color c)
    {
        SceneryRenderer.color = c;
    }

    public void Show()
    {
        SceneryRenderer.enabled = true;
        BillboardSprite.enabled = true;
    }

    public void Hide()
    {
        SceneryRenderer.enabled = false;
        BillboardSprite.enabled = false;
    }
}
