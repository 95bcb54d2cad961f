// Stand-in for the Google Play Games plug-in's cloud-save client interface and its listener.
namespace GooglePlayGames.BasicApi
{
	public interface OnStateLoadedListener
	{
	}

	public interface AppStateClient
	{
	}
}
