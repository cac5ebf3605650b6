/// <summary>
/// Enum TrailActivationCondition
/// </summary>
public enum TrailActivationCondition
{
	/// <summary>
	/// Manual is 1 here but 0 in TrailDeactivationCondition, so the two enums cannot be cast into
	/// each other by name.
	/// </summary>
	AlwaysEnabled,
	Manual,
	VelocityMagnitude
}

/// <summary>
/// Enum TrailDeactivationCondition
/// </summary>
public enum TrailDeactivationCondition
{
	Manual,
	VelocityMagnitude,
	Time
}

/// <summary>
/// Enum TrailElementDurationCondition
/// </summary>
public enum TrailElementDurationCondition
{
	Time,
	ElementCount
}

/// <summary>
/// Enum TrailElementSpawnCondition
/// </summary>
public enum TrailElementSpawnCondition
{
	Time,
	FrameCount,
	Distance
}
