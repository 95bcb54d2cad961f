/*
 * Asks a resolver server, chosen by build environment, whether submission mode applies to this
 * build, and remembers in PlayerPrefs which build version last passed that check.
 * GetSubmissionStatusAsync posts the device type and build version as JSON, parses the reply into
 * a SubmissionInfoDto and hands it to the caller's callback; parse errors and request failures
 * yield an error DTO instead. A reply without error stores the build version, while any error
 * deletes it. IsConnectionResolved combines GameSetting.SubmissionInfo with that stored version.
 */
using UnityEngine;
using System.Text;

using Edge.Core.Application;
using Edge.Core.Submission;
using WWWKit;

namespace Edge.Functions.ServiceConnectionResolve {
	public class ServiceConnectionResolver {
			private ClientResourceConfig ResourceConfig;

			private string _ResolverDomainName;

			/// <summary>
			/// PlayerPrefs key holding the build version whose last status check returned no error.
			/// </summary>
			private string CheckedBuildVersionkey = "ServiceConnectionResolve.CheckedBuildVersionkey";

			public ServiceConnectionResolver() {
					ResourceConfig = ClientResourceConfig.GetInstance();
			}

			public void GetSubmissionStatusAsync(MonoBehaviour coroutineProvider, System.Action<SubmissionInfoDto> onDone) {
					var url = ResolverDomainName + "api/SubmissionStatus/GetStatus";
					var www = new WWWClient(coroutineProvider, url);
					www.Timeout = 4f;
					www.AddHeader("Accept-Encoding", string.Empty);
					www.AddHeader("Content-Type", "application/json");

					// JSON文字列でリクエスト作成
					var jsonText =
							 "{" + string.Format("\"{0}\":\"{1}\"", "Device", (int)RuntimeContext.GameDeviceType) + ","
						 + string.Format("\"{0}\":\"{1}\"", "BundleVersion", ResourceConfig.BuildVersion)
					 + "}";
					var requestBody = Encoding.UTF8.GetBytes(jsonText);

					www.OnDone = (status) => {
							var configDto = new SubmissionInfoDto();
							try {
								// A failure while reading the reply lands in the catch below,
								// which reports an error DTO rather than throwing.
								var json = status.text;
								var jsonObj = new JSONObject(json);
								configDto.HasError = jsonObj.GetField("HasError").b;
								configDto.EnableSubmission = jsonObj.GetField("EnableSubmission").b;
								configDto.ApServerDomainName = jsonObj.GetField("ApServerDomainName").str;
								configDto.MediaServerDomainName = jsonObj.GetField("MediaServerDomainName").str;

								// The version is stored only when the server reports no error, so
								// an error reply leaves IsConnectionResolved false.
								if (configDto.HasError) {
									CleanPlayerPrefs();
								} else {
									PlayerPrefs.SetString(CheckedBuildVersionkey, ResourceConfig.BuildVersion);
									PlayerPrefs.Save();
								}
							} catch (System.Exception ex) {
									configDto.HasError = true;
									configDto.EnableSubmission = false;
									CleanPlayerPrefs();
									Debug.LogException(ex);
							}
							// Runs after the PlayerPrefs update, so the callback sees the stored
							// state already changed.
							onDone.Invoke(configDto);
					};

					// On request failure the callback still receives a DTO, marked as an error
					// with submission disabled.
					www.OnFail = (status) => {
						CleanPlayerPrefs();
						var configDto = new SubmissionInfoDto() { HasError = true, EnableSubmission = false };
						onDone.Invoke(configDto);
						Debug.LogError(status.error);
					};

					www.RequestJson(requestBody);
			}

			/// <summary>
			/// True only when submission info exists, submission is disabled, no error is set and
			/// the stored version equals the current build; after a build upgrade the versions
			/// differ, so this stays false until a new successful check.
			/// </summary>
			public bool IsConnectionResolved {
					get {
							if(GameSetting.SubmissionInfo == null) {
									return false;
							}
							
							if (GameSetting.SubmissionInfo.EnableSubmission) {
									return false;
							}
							if (GameSetting.SubmissionInfo.HasError) {
									return false;
							}
							if (PlayerPrefs.GetString(CheckedBuildVersionkey) != ResourceConfig.BuildVersion) {
									return false;
							}
							return true;
					}
			}

			/// <summary>
			/// Chosen on first read from the build environment and cached in the field;
			/// environments not listed fall back to the same host as dev.
			/// </summary>
			private string ResolverDomainName {
					get {
							if (string.IsNullOrEmpty(_ResolverDomainName)) {
							switch (ResourceConfig.BuildEnvironment) {
									case GameSetting.BuildEnvironmentType.local:
									case GameSetting.BuildEnvironmentType.debug:
											_ResolverDomainName = "http://dev.build-server.example/";
											break;
									case GameSetting.BuildEnvironmentType.dev:
											_ResolverDomainName = "http://dev.app-host.example/";
											break;
									case GameSetting.BuildEnvironmentType.review:
											_ResolverDomainName = "http://review.app-host.example/";
											break;
									case GameSetting.BuildEnvironmentType.production:
											_ResolverDomainName = "https://app.game-service.example/";
											break;
                  case GameSetting.BuildEnvironmentType.staging:
                      _ResolverDomainName = "http://rel.app-host.example/";
                      break;
                  case GameSetting.BuildEnvironmentType.ready:
                      _ResolverDomainName = "http://ready.app-host.example/";
                      break;
									case GameSetting.BuildEnvironmentType.tuning:
											_ResolverDomainName = "http://tuning.app-host.example/";
											break;
									default:
											_ResolverDomainName = "http://dev.app-host.example/";
											break;
							}
							}
							return _ResolverDomainName;
					}
			}
			/// <summary>
			/// Saves immediately so the cleared state persists even if the app exits soon after.
			/// </summary>
			private void CleanPlayerPrefs() {
					PlayerPrefs.DeleteKey(CheckedBuildVersionkey);
					PlayerPrefs.Save();
			}
	}
}
