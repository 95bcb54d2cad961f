/*
 * Shows the loading view on start, with its tip controller shown but disabled.
 */
using UnityEngine;

namespace Edge.Scene{
	public class BootstrapSceneController : MonoBehaviour
	{
		public void Start() {
			LoadingViewController.Instance.tipController.isEnabled = false;
			LoadingViewController.Instance.tipController.Show ();
			LoadingViewController.Show(null);			
		}

	}
}
