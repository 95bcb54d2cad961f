/*
 * Swaps the block and background textures of a scene and keeps the background quad under the
 * camera. Start applies the textures for the stageMode set in the editor. updateKey cycles to the
 * next index, wrapping to 0, and Shift with updateKey goes back to the stageMode index.
 * MakeBackgroundWithMode rebuilds the block materials from the current index.
 */
using UnityEngine;

public class TestBackgroundNavi : MonoBehaviour {

    public MeshRenderer mesh_background;

    public GameObject top_block_group;
    public GameObject side_block_group;

    public Texture[] texes_block;
    public Texture[] texes_background;

    public Vector2 top_block_tex_offset;
    public Vector2 side_block_tex_offset;

    public float one_block_tiling = 0.2f;

    /// <summary>
    /// When true, MakeBackgroundWithMode keeps the key-cycled current_index instead of resetting it
    /// to stageMode.
    /// </summary>
    private bool serial_flag = false;

    public KeyCode updateKey = KeyCode.Z;

    private Camera main_camera;

    public StageMode stageMode = StageMode.None;
    /// <summary>
    /// Indexes both texes_block and texes_background, but cycling wraps on texes_block length only,
    /// so texes_background must be at least as long.
    /// </summary>
    private int current_index;
    private Material top_block_m;
    private Material side_block_m;

    // Use this for initialization
    void Start () {

        MakeBackgroundWithMode();

        // Takes whichever Camera is found first, not necessarily the one tagged as main.
        main_camera = GameObject.FindObjectOfType<Camera>();
    }
	
	// Update is called once per frame
	void Update () {

        if (Input.GetKeyUp(updateKey)) {

            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
                serial_flag = false;
                MakeBackgroundWithMode();
            }
            else {
                current_index++;
                if (current_index >= texes_block.Length) {
                    current_index = 0;
                }

                serial_flag = true;
                MakeBackgroundWithMode();
            }
        }


        if (main_camera != null && mesh_background != null) {
            // Only x and y follow the camera; z is kept so the background stays at its own depth.
            mesh_background.transform.position = new Vector3(
                main_camera.transform.position.x,
                main_camera.transform.position.y,
                mesh_background.transform.position.z
                );
        }



    }

    void MakeBackgroundWithMode() {

        if (!serial_flag) {
            // The enum value is used as the array index, e.g. Water gives 2, so both texture
            // arrays must follow the enum order starting at None.
            current_index = (int)stageMode; //Editor
        }

        // New materials are built on every call, one shared per group so all blocks in a group
        // tile alike. The previous pair is destroyed.
        Destroy(top_block_m);
        Destroy(side_block_m);
        top_block_m = new Material("top_block");
        side_block_m = new Material("side_block");

        top_block_m.shader = Shader.Find("Unlit/Transparent");
        top_block_m.SetTexture("_MainTex", texes_block[current_index]);
        top_block_m.SetTextureOffset("_MainTex", top_block_tex_offset);
        top_block_m.mainTextureScale = new Vector2(one_block_tiling, one_block_tiling);

        side_block_m.shader = Shader.Find("Unlit/Transparent");
        side_block_m.SetTexture("_MainTex", texes_block[current_index]);
        side_block_m.SetTextureOffset("_MainTex", side_block_tex_offset);
        side_block_m.mainTextureScale = new Vector2(one_block_tiling, one_block_tiling);

        MeshRenderer[] renderers = top_block_group.GetComponentsInChildren < MeshRenderer>();
        foreach(MeshRenderer r in renderers) {
            r.material = top_block_m;
        }
        renderers = side_block_group.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer r in renderers) {
            r.material = side_block_m;
        }

        // Sets the texture on this renderer's own material instance, not on a shared asset.
        mesh_background.material.SetTexture("_MainTex", texes_background[current_index]);

    }

    public enum StageMode {

        None,

        Fire,
        Water,
        Wood,
        Light,
        Dark,

        Boss_Gear,
    }


}
