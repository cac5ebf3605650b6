/// <summary>
/// Spare clones PulleyPlatform passes to FPStage.RegisterObjectType; it is placed in the scene, so
/// none.
/// </summary>
public static class FPObjectTypeOrder
{
	public const int DEFAULT = 0;
}
