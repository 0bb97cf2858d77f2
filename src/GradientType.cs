/// <summary>
/// Gradient shape choices: linear, bar, radial or diagonal.
/// </summary>
public enum GradientType
{
	Linear,
	Bar,
	Radial,
	Diagonal
}
