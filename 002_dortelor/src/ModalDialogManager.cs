using System.Collections.Generic;
using dortelor.tech.ui;
using SportsData;
using UnityEngine;

/// <summary>
/// Keeps the dialogs of the scene in the order they are to be shown: the first entry is the one on
/// screen, later ones wait their turn.
/// </summary>
public class ModalDialogManager : MonoBehaviour
{
	/// <summary>
	/// One dialog: its name (the message name, or the dialog prefab), the scene it belongs to and
	/// what it shows.
	/// </summary>
	public class PendingDialog
	{
		public string name;
		public Scenes parentScene;
		public MessageBoxConfig messageBox;
		public GeneralReward reward;
	}

	public static ModalDialogManager Instance { get; private set; }

	private List<PendingDialog> _dialogStack = new List<PendingDialog>();

	public IList<PendingDialog> Dialogs
	{
		get { return _dialogStack; }
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public void ShowMessageBox(MessageBoxConfig config)
	{
		_dialogStack.Add(new PendingDialog { name = config.messageName, parentScene = CurrentScene(), messageBox = config });
	}

	public void ShowFacebookLikeDialog(Scenes parentScene)
	{
		_dialogStack.Add(new PendingDialog { name = "ModalDialog_FacebookLike", parentScene = parentScene });
	}

	public void ShowFacebookLoginDialog(Scenes parentScene, GeneralReward reward)
	{
		_dialogStack.Add(new PendingDialog { name = "ModalDialog_FacebookLogin", parentScene = parentScene, reward = reward });
	}

	/// <summary>
	/// Drops every dialog, shown or waiting.
	/// </summary>
	public void PurgeDialogStack()
	{
		_dialogStack.Clear();
	}

	private static Scenes CurrentScene()
	{
		return ScreenManager.Instance != null ? ScreenManager.Instance.CurrentScreen : Scenes.None;
	}
}
