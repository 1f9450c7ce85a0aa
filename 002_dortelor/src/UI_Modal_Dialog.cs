using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The message dialog: a title, a text and the buttons registered on it, laid out in a row or a
/// column. A button press plays its sound, closes the dialog after its
/// delay and then runs its action; the button registered as the back button also takes the
/// device back press.
/// </summary>
public class UI_Modal_Dialog : UI_Custom_Modal_Dialog
{
	public enum ButtonAlign
	{
		AlignHorizontal,
		AlignVertical,
	}

	private class RegisteredButton
	{
		public GameObject button;
		public Action onClick;
		public float closeDelay;
		public string audioId;
	}

	[SerializeField] private TextMeshProUGUI titleLabel;
	[SerializeField] private TextMeshProUGUI bodyLabel;
	[SerializeField] private Transform horizontalButtonRoot;
	[SerializeField] private Transform verticalButtonRoot;
	[SerializeField] private Button buttonPrefab;

	private readonly List<RegisteredButton> _buttons = new List<RegisteredButton>();
	private RegisteredButton _backButton;
	private Action _onClose;

	/// <summary>
	/// onClose is called when the dialog closes, whichever button closed it.
	/// </summary>
	public void Setup(string title, string body, Action onClose = null)
	{
		ClearButtons();
		_onClose = onClose;
		if (titleLabel != null)
		{
			titleLabel.text = title;
		}
		if (bodyLabel != null)
		{
			bodyLabel.text = body;
		}
	}

	public override void Close()
	{
		Action onClose = _onClose;
		_onClose = null;
		base.Close();
		if (onClose != null)
		{
			onClose();
		}
	}

	/// <summary>
	/// Adds a button labelled label (a term of "Buttons" when the term table has it); buttonPrefab
	/// overrides the dialog's button look.
	/// </summary>
	public void RegisterButton(string label, ButtonAlign align = ButtonAlign.AlignHorizontal, Action onClick = null, Button buttonPrefab = null, float closeDelay = 0f, string audioId = "Button_Yes", bool isBackButton = false)
	{
		Button prefab = buttonPrefab != null ? buttonPrefab : this.buttonPrefab;
		Transform root = align == ButtonAlign.AlignVertical ? verticalButtonRoot : horizontalButtonRoot;
		Button button = (Button)Instantiate(prefab);
		button.transform.SetParent(root != null ? root : transform, false);
		button.gameObject.name = label;
		button.gameObject.SetActive(true);

		TextMeshProUGUI text = button.GetComponentInChildren<TextMeshProUGUI>(true);
		if (text != null)
		{
			text.text = SportsData.LocalizationHelper.Localize(label, "Buttons", label);
		}

		RegisteredButton registered = new RegisteredButton { button = button.gameObject, onClick = onClick, closeDelay = closeDelay, audioId = audioId };
		_buttons.Add(registered);
		if (isBackButton)
		{
			_backButton = registered;
		}
		button.onClick.AddListener(() => Press(registered));
	}

	/// <summary>
	/// The back button presses the registered back button; without one the dialog stays.
	/// </summary>
	public override bool BackButtonSelected()
	{
		if (_backButton == null)
		{
			return true;
		}
		Press(_backButton);
		return true;
	}

	private void Press(RegisteredButton registered)
	{
		if (!IsShown)
		{
			return;
		}
		if (!string.IsNullOrEmpty(registered.audioId))
		{
			AudioController.Play(registered.audioId);
		}
		if (registered.closeDelay > 0f && isActiveAndEnabled)
		{
			StartCoroutine(CloseAfter(registered));
		}
		else
		{
			Finish(registered);
		}
	}

	private System.Collections.IEnumerator CloseAfter(RegisteredButton registered)
	{
		yield return new WaitForSeconds(registered.closeDelay);
		Finish(registered);
	}

	private void Finish(RegisteredButton registered)
	{
		Close();
		if (registered.onClick != null)
		{
			registered.onClick();
		}
	}

	private void ClearButtons()
	{
		foreach (RegisteredButton registered in _buttons)
		{
			if (registered.button != null)
			{
				Destroy(registered.button);
			}
		}
		_buttons.Clear();
		_backButton = null;
	}
}
