/// <summary>
/// Spare clones some item types pass to FPStage.RegisterObjectType as tempBufferSize; they are
/// placed in the scene, so none.
/// </summary>
public static class FPObjectDrawOrder
{
	public const int ITEM_0 = 0;
	public const int ITEM_1 = 0;
}
