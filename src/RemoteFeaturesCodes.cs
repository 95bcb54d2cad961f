/// <summary>
/// The result codes of the API server's answers (Code), and the client's own for answers that did
/// not arrive or could not be read.
/// </summary>
public enum RemoteFeaturesCodes
{
	CONNECTION_ERROR = -2,
	INVALID_ANSWER = -1,
	SUCCESS = 0,
	SERVER_ERROR = 1,
	SUGOROKU_ERROR_NOT_FREE = 1001,
}
