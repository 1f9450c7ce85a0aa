/// <summary>
/// Lets an object report whether it is the singleton instance.
/// </summary>
internal interface ISingletonMonoBehaviour
{
	bool isSingletonObject { get; }
}
