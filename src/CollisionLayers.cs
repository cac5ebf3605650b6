/// <summary>
/// Spare clones some types pass to FPStage.RegisterObjectType as tempBufferSize.
/// </summary>
public static class CollisionLayers
{
	public const int NONE = 0;
	public const int CL_OBJECT_1 = 1;
	public const int CL_PARTICLE1 = 128;
	public const int CL_PARTICLE2 = 64;
	public const int CL_PRIJECTILE_OBJ_2 = 32;
}
