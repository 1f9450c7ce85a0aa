using UnityEngine;

/// <summary>
/// A view on the scene bound to a model of type T: Setup keeps the model and calls OnSetup,
/// Clear lets it go. Screen events reach the view through OnTransitionInComplete and
/// OnSceneBecameVisible.
/// </summary>
public abstract class ViewModelBase<T> : MonoBehaviour, IViewModel<T>
{
	public T Model { get; protected set; }

	public void Setup(T model)
	{
		Model = model;
		OnSetup(model);
	}

	protected abstract void OnSetup(T model);

	public virtual void Clear()
	{
		Model = default(T);
	}

	public virtual void OnTransitionInComplete()
	{
	}

	public virtual void OnSceneBecameVisible()
	{
	}
}
