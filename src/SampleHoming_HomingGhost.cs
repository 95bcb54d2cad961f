/*
 * Moves a ghost toward target_pos each frame and destroys it within one unit of the target,
 * spawning hitEffect there for three seconds if one is set. Start randomizes heading, jam phase
 * and speed-wave phase. Update calls AdjustSpeed to steer speed_vec, then translates along it. For
 * the first jam_end_timing seconds the heading is jolted at random every jam_timing seconds, then
 * it snaps onto the target.
 */
using UnityEngine;

public class SampleHoming_HomingGhost : MonoBehaviour
{
	public GameObject	hitEffect;

	float jam_timer;
	float jam_end_timer;
	float speed_wave_rad;

	private Vector2		speed_vec = Vector2.up;
	public float		speed_rotate_deg = 0.1f;
	public float		jam_timing = 0.3f;
	public float		jam_rotation_vol_deg = 120f;
	public float		jam_end_timing = 1f;
	public Vector3		target_pos = new Vector3();
	public float		speed = 1f;

	private float speedScale = 1f;

	void Start()
	{
		// Need not be unit length: AdjustSpeed rebuilds it from its angle before the first
		// Translate.
		this.speed_vec = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));

		// Random phases keep ghosts spawned together from jolting and pulsing in step.
		this.jam_timer = Random.Range(0f, this.jam_timing);
		this.speed_wave_rad = Random.Range(0f, Mathf.PI*2f);
	}

	void Update()
	{
		this.AdjustSpeed();

		// The sine factor scales speed*speedScale by 0.5 to 2.5.
		this.transform.Translate(this.speed_vec.x*this.speed*this.speedScale*(Mathf.Sin(this.speed_wave_rad)+1.5f)*Time.deltaTime, this.speed_vec.y*this.speed*this.speedScale*(Mathf.Sin(this.speed_wave_rad)+1.5f)*Time.deltaTime, 0f);

		// If getting close to target, explode.
		if(Vector3.Distance(this.transform.position,this.target_pos) <= 1f){
			if(this.hitEffect != null){
				// Create an effect object at the ghost's position.
				var obj = Instantiate(this.hitEffect, this.transform.position, Quaternion.identity) as GameObject;
				// Destroy the effect after the 3sec.
				GameObject.Destroy(obj, 3f);
			}
			// Destroy this ghost object.
			GameObject.Destroy(this.gameObject);
		}
	}

	void AdjustSpeed()
	{
		float current = Mathf.Atan2(this.speed_vec.y, this.speed_vec.x);
		float dest = Mathf.Atan2(this.target_pos.y-this.transform.position.y, this.target_pos.x-this.transform.position.x);

		// Adjust velocity and rotation.
		current += this.GetRotateTowardsSide(current ,dest) * this.speed_rotate_deg * Mathf.Deg2Rad * Time.deltaTime;

		// Runs only until jam_end_timer reaches jam_end_timing. After the frame that snaps current
		// to dest, it is skipped, leaving only the gradual turn at speed_rotate_deg per second.
		if(this.jam_end_timer < this.jam_end_timing)
		{
			jam_timer += Time.deltaTime;

			if(this.jam_timer >= this.jam_timing){
				this.jam_timer -= this.jam_timing;

				// Disturb the rotation by a random value.
				current += UnityEngine.Random.Range(-this.jam_rotation_vol_deg, this.jam_rotation_vol_deg) * Mathf.Deg2Rad;
			}

			this.jam_end_timer += Time.deltaTime;
			
			if(this.jam_end_timer >= this.jam_end_timing){
				// Force Homing.
				current = dest;
			}
		}

		this.speed_vec.x = Mathf.Cos(current);
		this.speed_vec.y = Mathf.Sin(current);

		// Adjust speed.
		this.speed_wave_rad += 5.4f * Time.deltaTime;
		// At 5.4 rad/s the speed wave repeats about every 1.16 s.
		if(this.speed_wave_rad >= Mathf.PI*2){
			this.speed_wave_rad -= Mathf.PI*2;
		}
	}

	// Get a side to turn shorter.
	float GetRotateTowardsSide(float from, float to)
	{
		// 0 <= angle < 2 * PI.
		while (from < 0f || from > Mathf.PI*2) {
			if (from < 0f) {
				from += Mathf.PI*2;
			} else if (from > Mathf.PI*2) {
				from -= Mathf.PI*2;
			}
		}
		
		// 0 <= angle < 2 * PI.
		while (to < 0f || to > Mathf.PI*2) {
			if (to < 0f) {
				to += Mathf.PI*2;
			} else if (to > Mathf.PI*2) {
				to -= Mathf.PI*2;
			}
		}

		// Example: from 0.5 and to 5.5 give a difference of 5.0, which is over PI, so -1 turns the
		// other way, about 1.28 rad instead of 5.0.
		if (to - from > 0f) {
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
