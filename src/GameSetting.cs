using Edge.Core.Application;
using Edge.Core.Submission;

/// <summary>
/// Game-wide settings: the build environments and the submission status that the resolver server
/// returned at start-up.
/// </summary>
public static class GameSetting
{
	public enum BuildEnvironmentType
	{
		local,
		debug,
		dev,
		review,
		production,
		staging,
		ready,
		tuning,
	}

	public static SubmissionInfoDto SubmissionInfo { get; set; }

	/// <summary>Sound goes through the CRI middleware.</summary>
	public static bool UseCriWare = true;

	/// <summary>Monster chests from a drop master (off: from the map's drop columns).</summary>
	public static bool FTR_CUSTOM_MONSTER_DROP = false;

	/// <summary>True in the local and debug builds.</summary>
	public static bool isDebug
	{
		get
		{
			BuildEnvironmentType env = ClientResourceConfig.GetInstance().BuildEnvironment;
			return env == BuildEnvironmentType.local || env == BuildEnvironmentType.debug;
		}
	}
}
