/*
 * Each late frame, turns this object to match the game camera's rotation and sets its local scale
 * to the inverse of its parent's world scale, so a parent's flip or stretch is undone.
 */
using UnityEngine;

public class CharacterNoFlipAttachment : MonoBehaviour {
  public GameObject camera;

  public CharacterNoFlipAttachment() {}

  void Start() {
    if (CellMap.HasInstance()) {
      this.camera = CellMap.GetInstance().GameCamera.gameObject;
    }
  }

  void LateUpdate() {
    if (this.camera != null) {
      this.transform.rotation = camera.transform.rotation;
    }
    if (transform.parent != null) {
      // Example: a parent world scale of (-2, 1, 1) gives a local scale of (-0.5, 1, 1), for a net
      // world scale of about 1.
      var inverseScale = transform.parent.lossyScale;
      inverseScale.x = 1 / inverseScale.x;
      inverseScale.y = 1 / inverseScale.y;
      inverseScale.z = 1 / inverseScale.z;
      transform.localScale = inverseScale;
    }
  }
}
