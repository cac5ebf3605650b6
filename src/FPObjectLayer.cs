/// <summary>
/// Spare clones some effect types pass to FPStage.RegisterObjectType as tempBufferSize.
/// </summary>
public static class FPObjectLayer
{
	public const int EFFECTS = 64;
	public const int FOREGROUND = 64;
	public const int OBJECTS = 4;
	public const int OVERLAY = 64;
	public const int PLAYER = 8;
}
