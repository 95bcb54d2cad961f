/*
 * Drives a dropped chest's visuals. While falling it is shrunk to 0.7 and shown with a white
 * material, and on landing it returns to full size and plays the drop-down animation with the
 * outgrow and smoke effects. On collection it restores the saved material, shows lightning, plays
 * the getting animation and switches the later flight to a straight line. StopDropAnimation turns
 * the animator and effects off and flies the chest to the player with iTween while fading the box.
 * When the flight completes, the player's brighten effect plays, the callback stored by
 * PlayCollectAnimation runs, and the chest's parent object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChestAnimator : MonoBehaviour {
	public Transform root;
	public Animator animator;


	public GameObject effectOutgrow;
	public GameObject effSmoke;
	public GameObject effLightning;

	private Material myMaterial;
	private Material whiteMaterial;

	public Renderer boxRenderer;

	public TreasureTriggerObject parent;
	private System.Action callback;

	/// <summary>
	/// True gives a three-point arc ending half the player's box height above the player's
	/// position; PlayCollectAnimation sets it false for a two-point line ending half that height
	/// below it.
	/// </summary>
	private bool parabolPath = true;



	public void PlayDroppingAnimation(float time) {
		transform.localScale = Vector3.one * 0.7f;

		// 变色.
		whiteMaterial = ExtraResourcesLoader.Load("Materials/chest_texture_white") as Material;
		// The original material is kept so that PlayCollectAnimation or RecallMyMaterial can put
		// it back.
		myMaterial = boxRenderer.material;
		boxRenderer.material = whiteMaterial;
	}

	private IEnumerator GrowupEffect(float droppingTime) {
		float time = droppingTime;
		while (time > 0) {
			time -= Time.deltaTime;
			yield return null;
		}
	}

	private void Destroy() {
		if (whiteMaterial != null) {
			Object.Destroy(whiteMaterial);
		}
	}

	public void PlayLandingAnimation() {
		StopCoroutine("GrowupEffect");
		transform.localScale = Vector3.one;

		animator.enabled = true;
		animator.Play("edge_treasure_drop_down");
		effectOutgrow.SetActive(true);
		effSmoke.SetActive(true);
	}

	public void StopDropAnimation() {
		animator.enabled = false;
		effectOutgrow.SetActive(false);
		effSmoke.SetActive(false);

		Vector3 src = transform.parent.transform.position;
		Vector3 dst = CellMap.GetInstance().playerLogic.transform.position;

		Vector3[] path;
		if (parabolPath) {
			// The arc's midpoint is taken before dst is raised, then lifted by 1.5 units.
			Vector3 mid = (src + dst)/2;
			mid.y += 1.5f;
			dst.y += CellMap.GetInstance().player.boxSize.y/2;
			path = new Vector3[]{ src, mid, dst };
		} else {
			dst.y -= CellMap.GetInstance().player.boxSize.y/2;
			path = new Vector3[]{ src, dst };
		}

		StartAutoCollectAnim(path);
	}

	private void StartAutoCollectAnim(Vector3[] path) {
		float totalPathLength = 0;
		for (int i = 1; i < path.Length; ++i) {
			Vector3 diff = path[i] - path[i-1];
			totalPathLength += diff.magnitude;
		}
		// Duration is 0.03 s per unit of path, clamped to 0.2–1 s. For example, 20 units give 0.6
		// s and a fade of 0.2*0.6/0.3 = 0.4 s, so the box is fully faded two thirds of the way
		// along.
		float time = Mathf.Clamp(0.3f*totalPathLength/10, 0.2f, 1f);
		float factor = time/0.3f;
		float fadeTime = 0.2f*factor;
		iTween.MoveTo(gameObject, iTween.Hash(
			"path", path,
			"time", time,
			"oncompletetarget", gameObject,
			"oncomplete", "OnFinishAutoCollectAnim"
		));
		iTween.FadeTo(boxRenderer.gameObject, 0, fadeTime);
	}

	private void OnFinishAutoCollectAnim() {
		PlayerEffect playerEffect = CellMap.GetInstance().playerLogic.GetActorEffect();
		playerEffect.PlayBrightenEffect();
		if (callback != null) {
			callback();
		}
		// Destroying the parent removes the whole chest object, this component included.
		Destroy(transform.parent.gameObject);
	}

	public void StopAnim() {
		animator.enabled = false;
	}

	public void RecallMyMaterial() {
		boxRenderer.material = myMaterial;
	}

	public void PlayCollectAnimation(System.Action onFinish) {
		if (myMaterial != null) {
			boxRenderer.material = myMaterial;
		}

		effLightning.SetActive(true);

		animator.enabled = true;
		animator.Play("edge_treasure_getting");

		this.callback = onFinish;

		parabolPath = false;
	}
}
