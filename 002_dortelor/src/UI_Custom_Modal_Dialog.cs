using System;
using UnityEngine;

/// <summary>
/// Base of the game's dialogs. ModalDialogManager shows a dialog with Show and learns it is done
/// through Closed; Close hides it. The device back button closes it unless a subclass handles
/// the press otherwise.
/// </summary>
public class UI_Custom_Modal_Dialog : MonoBehaviour
{
	public event Action<UI_Custom_Modal_Dialog> Closed;

	public string DialogName { get; set; }

	public bool IsShown
	{
		get { return gameObject.activeSelf; }
	}

	public virtual void Show()
	{
		gameObject.SetActive(true);
	}

	public virtual void Close()
	{
		gameObject.SetActive(false);
		Action<UI_Custom_Modal_Dialog> closed = Closed;
		Closed = null;
		if (closed != null)
		{
			closed(this);
		}
	}

	/// <summary>
	/// The device back button while the dialog is shown; true when the press was used.
	/// </summary>
	public virtual bool BackButtonSelected()
	{
		Close();
		return true;
	}
}
