/// <summary>
/// View model contract: set up from a typed model, clear, and react to transition and visibility
/// hooks.
/// </summary>
public interface IViewModel<T>
{
	void Setup(T model);
	void Clear();
	void OnTransitionInComplete();
	void OnSceneBecameVisible();
}
