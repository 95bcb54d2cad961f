/*
 * Steers an object toward target_pos by turning speed_vec a fixed step each frame, the shorter way
 * round, then moving along it by speed*speedScale per frame, with no Time.deltaTime scaling.
 */
using UnityEngine;
using System;

public class SampleHoming_HomingGhost_old01 : MonoBehaviour
{
	private CellMap map;
	public GameObject hitEffect;
	public float rotate_velocity;

	public Vector2 speed_vec = Vector2.up;
	public float speed_rotate_deg = 0.1f;
	
	public Vector3 target_pos = new Vector3();
	public float speed = 1f;
	public float speedScale = 1f;

	void Start()
	{
		// Not unit length, but AdjustSpeed rewrites it as the cos and sin of its angle before the
		// first move.
		speed_vec = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
	}

	void Update()
	{
		this.AdjustSpeed();

		this.transform.Translate(this.speed_vec.x*this.speed*this.speedScale, this.speed_vec.y*this.speed*this.speedScale, 0f);
	}

	void AdjustSpeed()
	{
		// -Pi <= angle <= Pi
		float current = Mathf.Atan2(this.speed_vec.y, this.speed_vec.x);
		float dest = 0f;

		// Both angles come from Atan2, so they can straddle the PI boundary; GetRotateTowardsSide
		// wraps them into 0 to 2*PI before comparing.
		dest = Mathf.Atan2(this.target_pos.y-this.transform.position.y, this.target_pos.x-this.transform.position.x);

		// Turns speed_rotate_deg degrees a frame toward the target, the shorter way.
		rotate_velocity = this.GetRotateTowardsSide(current ,dest) * this.speed_rotate_deg * Mathf.Deg2Rad;
	    current += rotate_velocity;//各種計算を行った後、最終的な角度を反映して方向ベクトルに反映する。

		this.speed_vec.x = Mathf.Cos(current);
		this.speed_vec.y = Mathf.Sin(current);
	}

	float GetRotateTowardsSide(float from, float to)
	{
		// 両方の角度を０から３６０度に変換
		while (from < 0f || from > Mathf.PI*2) {
			if (from < 0f) {
				from += Mathf.PI*2;
			} else if (from > Mathf.PI*2) {
				from -= Mathf.PI*2;
			}
		}
		
		// 0 <= angle < 2 * PI
		while (to < 0f || to > Mathf.PI*2) {
			if (to < 0f) {
				to += Mathf.PI*2;
			} else if (to > Mathf.PI*2) {
				to -= Mathf.PI*2;
			}
		}

		// 補完方向を判別
		if (to - from > 0f) {
			// A positive difference over PI means the counter-clockwise way is longer, so it turns
			// clockwise (-1). When the difference is not positive, the signs flip.
			if (Mathf.Abs(to-from) > Mathf.PI) {
				return -1f;
			} else {
				return 1f;
			}
		} else {
			if (Mathf.Abs(to-from) > Mathf.PI) {
				return 1f;
			} else {
				return -1f;
			}
		}
	}
}
