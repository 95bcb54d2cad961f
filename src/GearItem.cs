/*
 * Asset holding gear sides; GetSprite returns the sprite of the side at index id.
 */
using UnityEngine;

public class GearItem : ScriptableObject {
    public GearSide[] sides;

    public Sprite GetSprite(int id) {
        return sides[id].sprite;
    }
}
