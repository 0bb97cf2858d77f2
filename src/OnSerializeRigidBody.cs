/// <summary>
/// Which rigidbody values to serialize: velocity, angular velocity, or both.
/// </summary>
public enum OnSerializeRigidBody
{
	OnlyVelocity,
	OnlyAngularVelocity,
	All
}
