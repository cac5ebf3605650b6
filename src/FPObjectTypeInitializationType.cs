/// <summary>
/// Spare clones FPCrushZone passes to FPStage.RegisterObjectType; it is placed in the scene, so none.
/// </summary>
public static class FPObjectTypeInitializationType
{
	public const int Dynamic = 0;
}
