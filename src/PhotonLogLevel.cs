/// <summary>
/// Log verbosity levels, from errors only up to full.
/// </summary>
public enum PhotonLogLevel
{
	ErrorsOnly,
	Informational,
	Full
}
