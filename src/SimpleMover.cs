/*
 * Moves the object at a constant velocity every frame until its lifetime runs out or, optionally,
 * it reaches the floor, then spawns death_emit at its position and destroys itself.
 */
using UnityEngine;

public class SimpleMover : MonoBehaviour {

    //床より下に行かない。
    public bool use_bottom_end;


    public UnityEngine.Vector3 speed;
    public float death_timer = 1.5f;
    public GameObject death_emit;

    private float timer = 0;

	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {

        // timer sums the seconds spent moving, so with death_timer 1.5 the object travels for
        // about 1.5 s before the else branch fires.
        if (death_timer > timer && CheckEnableArea()) {
            gameObject.transform.position += UnityEngine.Time.deltaTime * speed;
            timer += Time.deltaTime;
        }
        else {
            Event_Destroy();
        }

	}


    bool CheckEnableArea() {

        if (use_bottom_end) {
            // A position of exactly y 0 already counts as below the floor.
            if(gameObject.transform.position.y <= 0) { return false; }
        }

        return true;
    }


    void Event_Destroy() {

        Instantiate(death_emit, gameObject.transform.position, Quaternion.identity);

        GameObject.Destroy(gameObject);
    }
}
