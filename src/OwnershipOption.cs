/// <summary>
/// Ownership policies: fixed, takeover or request, valued 0 to 2.
/// </summary>
public enum OwnershipOption
{
	Fixed,
	Takeover,
	Request
}
