/*
 * Spawns effect_prefab at a target transform, found by the attach_hierarchy name or defaulting to
 * this object, at scheduled times, on an attach_key press, and repeatedly while the key is held in
 * rush mode. Update keeps a clock that OnEnable resets, retries the target lookup while it is
 * missing, and routes every trigger through MakeEffect. MakeEffect places the clone as a child in
 * local space or in world space and jitters its position, angle and scale. It then hands the
 * clone's lifetime to an added SimpleMover or destroys it after remove_delay.
 */
using System;
using UnityEngine;

// このスクリプトをアタッチしたゲームオブジェクトから、エフェクトを画面に出現させるスクリプト
public class TestEffectAttacher : MonoBehaviour {
	private void Awake(){
		DontDestroyOnLoad(gameObject);
	}

	private void OnEnable(){
		// Re-enabling restarts the schedule, so every auto_attach_timings entry fires again.
		delta_timer = 0.0f;
		auto_attach_timing_crr_index = 0;
	}

	public GameObject effect_prefab; // 出現させたいエフェクトのプレハブ
	public string attach_hierarchy = string.Empty; // エフェクトを付与したい階層の名前 指定しない場合は、このスクリプトをアタッチしたオブジェクトの位置座標を使用する
	
	public Vector3 offset_pos = new Vector3();  // 出現位置調整用 位置を決めた時に出現するエフェクトにかけ合わせるベクトル量 jitter_posに値を設定した場合、offset_posに値ではなく、ランダム位置のベースになる
	public Vector3 jitter_pos = new Vector3();  // 出現位置が揺れる時の幅
	
	public Vector3 offset_angle = new Vector3();    // 出現角度調整用 位置を決めた時に出現するエフェクトにかけ合わせるベクトル量 jitter_angleに値を設定した場合、offset_angleに値ではなく、ランダム角度のベースになる
	public Vector3 jitter_angle = new Vector3();    // 角度の揺れる時の幅
	
	public Vector3 offset_scale = new Vector3(1,1,1);    // 大きさ調整用 位置を決めた時に出現するエフェクトにかけ合わせるベクトル量 jitter_scaleに値を設定した場合、offset_sizeに値ではなく、ランダム大きさのベースになる
	public Vector3 jitter_scale = new Vector3();    // 大きさの揺れる時の幅
	
	public bool attach_world; // true:ワールド座標に出現させる false:親より座標の階層を下げて出現させる
	
	public KeyCode attach_key = KeyCode.P; // エフェクトを出現させるキーボードのキー
	
	public float remove_delay = 3.0f; // 画面に配置してからエフェクトを消すまでの秒数
	public bool rush_mode; // このボタンから指を離さない場合、ボタンを押し続けている状態で、エフェクトを削除せずに新しいものを追加し続ける
	public float rush_attach_retry_interval = 0.2f; // rush mode中に監視し、エフェクトを繰り返し追加していくインターバルの間隔
	private float rush_attach_retry_timer;
	
	public float[] auto_attach_timings; // 自動で出現させる時刻
	private int auto_attach_timing_crr_index; // 上記時刻配列の添字を参照するための変数
	private float delta_timer; // プログラムが開始してからの秒数
	public bool use_simpleMoverMode;
	public GameObject mover_DeathEmit;
	public Vector3 mover_baseVelocity = new Vector3();
	public Vector3 mover_jitterVelocity = new Vector3();
	
	private Transform attach_transform;

	// Use this for initialization
	void Start () {
		SetTransform ();
	}
	
	// Update is called once per frame
	void Update () {
		// プログラムが開始してからの秒数を記録しておく
		delta_timer += Time.deltaTime;

		// エフェクトを付与する対象を決める
		if (attach_transform == null) {
			// Retried each frame because the named object may appear later; Unity's null check
			// also treats a destroyed target as missing.
			SetTransform ();
		}
		
		// □ 以下 エフェクトを出現させる処理
		
		// 自動で出現させる処理
		if (auto_attach_timings != null && auto_attach_timings.Length > 0 && auto_attach_timing_crr_index < auto_attach_timings.Length) {
			// Only the current entry is tested, so at most one fires per frame and entries are
			// taken in array order: with {1, 0.5} both wait until 1 s, then fire on consecutive
			// frames.
			if(auto_attach_timings[auto_attach_timing_crr_index] <= delta_timer) {
				auto_attach_timing_crr_index++;
				MakeEffect();
			}
		}
		
		// 押した時だけ
		if (Input.GetKeyDown(attach_key)) {
			MakeEffect();
		}
		// 押したままにした時
		else if (Input.GetKey(attach_key) && rush_mode) {
			rush_attach_retry_timer += Time.deltaTime;
			if(rush_attach_retry_timer >= rush_attach_retry_interval){
				// At an interval of 0.2 a held key spawns about five effects per second, frame
				// timing permitting.
				rush_attach_retry_timer = 0.0f;
				MakeEffect();
			}
		}
	}
	
	// エフェクトを付与する対象を取得する
	private void SetTransform(){
		// エフェクトを付与する階層を取得
		if (attach_hierarchy != string.Empty) {
			// GameObject.Find matches active objects only; no match leaves attach_transform null
			// and MakeEffect returns early.
			GameObject attach_go = GameObject.Find(attach_hierarchy);
			attach_transform = (attach_go != null) ? attach_go.transform : null;
		} else {
			attach_transform = transform;
		}
	}
	
	// エフェクトを出現させる処理本体
	private void MakeEffect(){
		// エフェクトが設定されてなかったら終了
		if (effect_prefab == null) {
			return;
		}
		
		// エフェクトを付与する階層が取れてなかったら終了
		if (attach_transform == null) {
			return;
		}
		
		GameObject make_effect = null;

		// 階層配下に位置合わせして子に組み込むかどうか
		if (attach_world == false) {
			// 親座標配下の時
			make_effect = Instantiate (effect_prefab, attach_transform.localPosition, Quaternion.identity) as GameObject;
			
			// The Instantiate position is superseded by the localPosition set after parenting.
			make_effect.transform.parent = attach_transform;
			
			// Jitter is scaled by a random factor in [-0.5, 0.5] per axis, so jitter_pos (2,0,0)
			// moves x within ±1 of offset_pos.
			make_effect.transform.localPosition = (offset_pos + EachRandomizeVector3 (jitter_pos, -0.5f, 0.5f));
			// eulerAngles is a world rotation, so the parent's rotation is not added here.
			make_effect.transform.eulerAngles = (offset_angle + EachRandomizeVector3 (jitter_angle, -0.5f, 0.5f));
			// An all-zero offset_scale keeps the prefab's own scale.
			if (offset_scale.x != 0 || offset_scale.y != 0 || offset_scale.z != 0) {
				make_effect.transform.localScale = offset_scale;
			}
			make_effect.transform.localScale = (make_effect.transform.localScale + EachRandomizeVector3 (jitter_scale, -0.5f, 0.5f));
		} else {
			// ワールド配下の時
			make_effect = Instantiate (effect_prefab, attach_transform.position, Quaternion.identity) as GameObject;
			
			// Without a parent, localPosition is the world position, here the target's position
			// plus offset and jitter.
			make_effect.transform.localPosition = attach_transform.position + (offset_pos + EachRandomizeVector3 (jitter_pos, -0.5f, 0.5f));
			make_effect.transform.eulerAngles = (offset_angle + EachRandomizeVector3 (jitter_angle, -0.5f, 0.5f));
			if (offset_scale.x != 0 || offset_scale.y != 0 || offset_scale.z != 0) {
				make_effect.transform.localScale = offset_scale;
			}
			make_effect.transform.localScale = (make_effect.transform.localScale + EachRandomizeVector3 (jitter_scale, -0.5f, 0.5f));
		}

		if(use_simpleMoverMode){
			SimpleMover sm = make_effect.AddComponent<SimpleMover>();
			// The mover's death_timer replaces the Destroy below; each velocity axis is its base
			// plus a random value within half the jitter either way.
			sm.death_timer = remove_delay;
			sm.speed = new Vector3(mover_baseVelocity.x + UnityEngine.Random.Range(-mover_jitterVelocity.x/2.0f, mover_jitterVelocity.x/2.0f)
			                       , mover_baseVelocity.y + UnityEngine.Random.Range(-mover_jitterVelocity.y/2.0f, mover_jitterVelocity.y/2.0f)
			                       , mover_baseVelocity.z + UnityEngine.Random.Range(-mover_jitterVelocity.z/2.0f, mover_jitterVelocity.z/2.0f));
			sm.death_emit = mover_DeathEmit;
		}

		// エフェクトを削除
		if(!use_simpleMoverMode){
			Destroy (make_effect, remove_delay);
		}

	}


	
	private Vector3 EachRandomizeVector3(Vector3 src, float random_min, float random_max){
		return new Vector3 ((src.x * UnityEngine.Random.Range (random_min, random_max))
		                  , (src.y * UnityEngine.Random.Range (random_min, random_max))
		                  , (src.z * UnityEngine.Random.Range (random_min, random_max)));
	}
}
