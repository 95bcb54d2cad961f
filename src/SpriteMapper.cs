/*
 * Swaps the renderer's sprite, after each frame's updates, for the list entry indexed by the
 * current sprite's name, and keeps that index so Recheck can reapply it to a newly set list.
 */
using UnityEngine;

public class SpriteMapper : MonoBehaviour {

	private SpriteRenderer spriteRenderer;

	private Sprite[] spriteList;
	private Sprite sprite;
	private int spriteId;
	
	private void Awake() {
		this.spriteRenderer = this.gameObject.GetComponent<SpriteRenderer>();
		
		this.spriteList = null;
		this.sprite = null;
		this.spriteId = -1;
	}
	
	public void SetSpriteList(Sprite[] _spriteList) {
		this.spriteList = _spriteList;
	}
	
	public SpriteRenderer GetSpriteRenderer () {
		return this.spriteRenderer;
	}
	
	public void Recheck() {
		// Skipped while spriteId is still -1 from Awake.
		if (this.spriteList != null && this.spriteId >= 0) {
			this.sprite = this.spriteList[this.spriteId];
			this.spriteRenderer.sprite = this.sprite;
		}
	}
	
	void LateUpdate() {
		if (this.spriteList != null) {
			Sprite currentSprite = this.spriteRenderer.sprite;
			
			if (currentSprite != this.sprite) {
				// Sprite names must parse as integers within the list, e.g. a sprite named 7
				// selects spriteList[7].
				this.spriteId = int.Parse(currentSprite.name);
				this.sprite = this.spriteList[this.spriteId];
				this.spriteRenderer.sprite = this.sprite;
			}
		}
	}
	
	public int GetSpriteId () {
		return this.spriteId;
	}
}
