/*
 * Starts the app: a logo hides after a short delay while submission status is fetched and stored
 * in GameSetting, then either the "bootstrap" scene loads or a retry alert appears. The scene
 * switches only when loading and logo hiding have both finished.
 */
using Edge.Functions.ServiceConnectionResolve;
using UnityEngine;
using System.Collections;

namespace Edge.Scene{

	public class RootSceneController : MonoBehaviour 
	{
		public GameObject CriWareLogoView;

		/// <summary>
		/// Set only by the logo coroutine, and LoadNextLevel holds scene activation until it is
		/// true.
		/// </summary>
		private bool CriWareLogoViewIsDisappear;
		public void Start() {	
			StartCoroutine("DisappearLogoAfterWaitFewSeconds");
			
			ServiceConnectionResolver serviceConnectionResolver = new ServiceConnectionResolver();
			
			try{
				if(!serviceConnectionResolver.IsConnectionResolved){
					serviceConnectionResolver
						.GetSubmissionStatusAsync(
							this,
							submissionStatus => {
                                GameSetting.SubmissionInfo = submissionStatus;

								if(submissionStatus == null || submissionStatus.HasError){
									ShowAleartPopup();
								}else{
									StartCoroutine("LoadNextLevel");
								}
							});
				}
				
				
			}catch(System.Exception e){
				Debug.LogException(e);
				ShowAleartPopup();
			}
		}
		
		
		private IEnumerator DisappearLogoAfterWaitFewSeconds(){
			yield return new WaitForSeconds(1.5f);
			
			if(CriWareLogoView != null){
				CriWareLogoView.SetActive(false);

				yield return new WaitForSeconds(0.2f);
			}
			
			CriWareLogoViewIsDisappear = true;
		}

		
		private IEnumerator LoadNextLevel(){

			AsyncOperation status = Application.LoadLevelAsync("bootstrap");
			status.allowSceneActivation = false;
			// With activation off, Unity stops async progress at 0.9, so this loop waits for that
			// point and for the logo flag, which comes about 1.7 seconds after Start.
			while(status.progress < 0.9f || !CriWareLogoViewIsDisappear) {
				yield return null;
			}
			status.allowSceneActivation = true;
			yield return status;
		}
		
		private void ShowAleartPopup(){
			GetComponent<AlertDialog>().Show(
				"通信エラー", 
				"インターネットに接続できませんでした。",
				"リトライ",
				() => {
					// Retrying reruns Start, which restarts the logo coroutine and makes a new
					// resolver.
					Start();
				});
		}
		
	}
}
