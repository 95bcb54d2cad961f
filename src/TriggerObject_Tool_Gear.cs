/*
 * Replaces the sprites an animated SpriteRenderer shows with sprites from a gear item. spriteNames
 * maps each base sprite name to an index. UpdateSprites fills the override sprites and aura data
 * by that index from an item added with AddItem. Each LateUpdate swaps the renderer's current
 * sprite for its override and records the index in curSpriteId for the aura getters. Nothing is
 * swapped until SetRenderer is called, and ClearItems, also run on disable, drops every override
 * and restores the default sprite.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Gear : MonoBehaviour {
    public GearType type;
    public string[] spriteNames;

    private Sprite[] overrideSprites;
    private List<GearItem> items;
    private Dictionary<string, int> spriteMap;
    private SpriteRenderer spriteRenderer;
    private SpriteRenderer emptySpriteRenderer;
    private Sprite defaultSprite;

    /// <summary>
    /// Per sprite index: aura polygon vertices, triangle indices in triplets, and the cumulative
    /// area fractions of those triangles.
    /// </summary>
    private Vector2[][] auraVertices;
    private int[][] auraIndices;
    private float[][] auraTriangleCDF;
    
    private int curSpriteId;

    public void SetRenderer(SpriteRenderer renderer) {
        spriteRenderer = renderer;
        emptySpriteRenderer = null;
        // The renderer's sprite at this moment becomes the default that ClearItems restores, and
        // any pending fallback renderer is dropped.
        defaultSprite = spriteRenderer.sprite;
    }

    public SpriteRenderer GetRenderer() {
        return spriteRenderer;
    }

    public int GetCurSpriteId() {
        return curSpriteId;
    }

    public Vector2[] GetAuraVertices(int spriteId) {
        return auraVertices[spriteId];
    }

    public int[] GetAuraIndices(int spriteId) {
        return auraIndices[spriteId];
    }

    public float[] GetAuraTriangleCDF(int spriteId) {
        return auraTriangleCDF[spriteId];
    }

    /// <summary>
    /// Registers a renderer that LateUpdate switches to once, when the current renderer shows no
    /// sprite.
    /// </summary>
    public void ChangeSpriteWhenEmpty(SpriteRenderer renderer) {
        emptySpriteRenderer = renderer;
    }

    void Awake() {
        spriteRenderer = null;
        defaultSprite = null;
        items = new List<GearItem>();
        spriteMap = new Dictionary<string, int>();

        int count = spriteNames.Length;
        overrideSprites = new Sprite[count];
        for (int i = 0; i < count; ++i) {
            overrideSprites[i] = null;
            // A name listed twice maps to its last index.
            spriteMap[spriteNames[i]] = i;
        }

        auraVertices = null;
        auraIndices = null;
        auraTriangleCDF = null;

        curSpriteId = -1;
    }

    public void AddItem(GearItem item) {
        items.Add(item);
    }

    public void ClearItems() {
        items.Clear();
        Array.Clear(overrideSprites, 0, overrideSprites.Length);
        if (spriteRenderer != null) {
            spriteRenderer.sprite = defaultSprite;
        }
        auraVertices = null;
        auraIndices = null;
        auraTriangleCDF = null;    
        curSpriteId = -1;    
    }

    public void UpdateSprites(int index) {
        // An index at or past items.Count leaves everything unchanged. The item's sides are read
        // by position and must number at least spriteNames.Length.
        if (index < items.Count) {
            GearSide[] sides = items[index].sides;
            int count = spriteNames.Length;

            auraVertices = new Vector2[count][];
            auraIndices = new int[count][];
            auraTriangleCDF = new float[count][];

            for (int i = 0; i < count; ++i) {
                auraVertices[i] = sides[i].auraVertices;
                auraIndices[i] = sides[i].auraIndices;
                int auraTriangleCount = auraIndices[i].Length/3;
                float[] areas = new float[auraTriangleCount];
                float areaTotal = 0.0f;
                for (int j = 0; j < auraTriangleCount; ++j) {
                    int pi1 = auraIndices[i][3*j];
                    int pi2 = auraIndices[i][3*j+1];
                    int pi3 = auraIndices[i][3*j+2];
                    float triangleArea = MyPolygon.GetTriangleArea(auraVertices[i][pi1], auraVertices[i][pi2], auraVertices[i][pi3]);
                    areaTotal += triangleArea;
                    // areas holds running totals, divided below by the overall total; for example,
                    // triangle areas 1 and 3 give 0.25 and 1.
                    areas[j] = areaTotal;
                }

                for (int j = 0; j < auraTriangleCount; ++j) {
                    areas[j] = areas[j]/areaTotal;
                }
                auraTriangleCDF[i] = areas;

                overrideSprites[i] = sides[i].sprite;
            }
        }
    }

    public Sprite GetOverrideSprite(Sprite sprite) {
        string spriteName = sprite.name;
        // Also stores the looked-up index in curSpriteId, so GetCurSpriteId reflects the sprite
        // last swapped, or -1.
        if (!spriteMap.TryGetValue(spriteName, out curSpriteId)) {
            curSpriteId = -1;
            return sprite;
        }
        Sprite newSprite = overrideSprites[curSpriteId];
        // A null slot means no item has supplied that side, so the base sprite stays.
        if (newSprite == null) {
            return sprite;
        } else {
            return newSprite;
        }
    }

    void LateUpdate() {
        // Running in LateUpdate lets the swap override a sprite an Animator set this frame.
        if (spriteRenderer != null) {
            if (spriteRenderer.sprite != null) {
                spriteRenderer.sprite = GetOverrideSprite(spriteRenderer.sprite);
            } else {
                if (emptySpriteRenderer != null) {
                    // The switch is permanent: the fallback becomes the tracked renderer and is
                    // cleared.
                    spriteRenderer = emptySpriteRenderer;
                    emptySpriteRenderer = null;
                    if (spriteRenderer.sprite != null) {
                        spriteRenderer.sprite = GetOverrideSprite(spriteRenderer.sprite);
                    }
                }
            }
        }
    }

    public Sprite GetCurrentSprite() {
        if (spriteRenderer != null) {
            return spriteRenderer.sprite;
        } else {
            return null;
        }
    }

    void OnDisable() {
        ClearItems();
    }

    public enum GearType {
        WEAPON, SHIELD,
    }
}

[Serializable]
public class GearBound {
    public Vector2 center;
    public Vector2 size;
}

/// <summary>
/// One side of a gear item: its sprite, its bounds, and its aura mesh with indices in triangle
/// triplets.
/// </summary>
[Serializable]
public class GearSide {
    public Sprite sprite;
    public GearBound[] bounds;
    public Vector2[] auraVertices;
    public int[] auraIndices;
}
