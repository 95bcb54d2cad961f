/*
 * Polls the scene by name every search_interval seconds for a drop-down list object and, while one
 * is held, moves it 0.1 units per frame on arrow keys, Down raising it and Up lowering it.
 */
using UnityEngine;

// ドロップダウンリストを上下矢印キーで動かす
public class DropDownListScroller : MonoBehaviour {

	private float search_interval_timer;
	private GameObject drop_down_list_obj;

	public bool search_enable = true;
	public float search_interval = 1.0f;
	public string drop_down_list_go_name = "Drop-down List";

	void Start () {
	
	}
	
	void Update () {
		// ドロップダウンリストの自動検索を行うかどうか
		if (search_enable) {
			search_interval_timer += Time.deltaTime;
			
			if (search_interval_timer >= search_interval) {
				search_interval_timer = 0.0f;
				// A failed search stores null, pausing movement.
				drop_down_list_obj = GameObject.Find (drop_down_list_go_name);
			}
		}



		// 上下キーでオブジェクトを上下に動かす
		if (drop_down_list_obj != null) {

			if(Input.GetKey(KeyCode.DownArrow)){
				drop_down_list_obj.transform.Translate(Vector3.up * 0.1f);
			}

			if(Input.GetKey(KeyCode.UpArrow)){
				drop_down_list_obj.transform.Translate(Vector3.down * 0.1f);
			}
		}
	}

}
