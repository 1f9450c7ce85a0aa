using System;
using System.Collections;
using System.Collections.Generic;
using ClientInterfaces;
using dortelor.tech.ui;
using SportsData;
using UnityEngine;

/// <summary>
/// Shows the game's dialogs one at a time, in the order they are asked for (a priority message
/// goes first): the first entry of the stack is on screen, later ones wait their turn and come up
/// when it closes. A dialog asked for under a name already waiting or shown is not queued twice.
/// Also shows the waiting spinner while a purchase is under way.
/// </summary>
public class ModalDialogManager : MonoBehaviour
{
	/// <summary>
	/// One dialog: its name (the message name, or the dialog prefab), the scene it belongs to and
	/// how it is made when its turn comes.
	/// </summary>
	public class PendingDialog
	{
		public string name;
		public Scenes parentScene;
		public MessageBoxConfig messageBox;
		public GeneralReward reward;
		public Func<UI_Custom_Modal_Dialog> create;
		public UI_Custom_Modal_Dialog shown;
	}

	public static ModalDialogManager Instance { get; private set; }

	[SerializeField] private UI_Modal_Dialog messageDialogPrefab;
	[SerializeField] private ModalDialog_FacebookLogin facebookLoginPrefab;
	[SerializeField] private ModalDialog_FacebookLike facebookLikePrefab;
	[SerializeField] private StoreOfferViewModel offerPackPrefab;
	[SerializeField] private GameObject waitingSpinner;
	[SerializeField] private Transform dialogRoot;

	private List<PendingDialog> _dialogStack = new List<PendingDialog>();

	public IList<PendingDialog> Dialogs
	{
		get { return _dialogStack; }
	}

	void Awake()
	{
		Instance = this;
		if (waitingSpinner != null)
		{
			waitingSpinner.SetActive(false);
		}
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	#region Message boxes
	/// <summary>
	/// A message box as the config describes it; each button calls the config's callback with
	/// the button pressed, and the device back press closes it with ListenForBackButton.
	/// </summary>
	public void ShowMessageBox(MessageBoxConfig config)
	{
		PendingDialog pending = new PendingDialog { name = config.messageName, parentScene = CurrentScene(), messageBox = config };
		pending.create = () =>
		{
			UI_Modal_Dialog dialog = CreateDialog(messageDialogPrefab);
			dialog.Setup(config.title, config.message);
			switch (config.buttonConfig)
			{
				case MessageBoxConfig.ButtonConfig.Accept:
					RegisterConfigButton(dialog, config, config.acceptButtonText, MessageBoxConfig.Button.Accept);
					break;
				case MessageBoxConfig.ButtonConfig.YesNo:
					RegisterConfigButton(dialog, config, config.yesButtonText, MessageBoxConfig.Button.Yes);
					RegisterConfigButton(dialog, config, config.noButtonText, MessageBoxConfig.Button.No);
					break;
				case MessageBoxConfig.ButtonConfig.Triple:
					RegisterConfigButton(dialog, config, config.firstButtonText, MessageBoxConfig.Button.First);
					RegisterConfigButton(dialog, config, config.secondButtonText, MessageBoxConfig.Button.Second);
					RegisterConfigButton(dialog, config, config.thirdButtonText, MessageBoxConfig.Button.Third);
					break;
			}
			return dialog;
		};
		Enqueue(pending, config.priorityDialog);
	}

	private static void RegisterConfigButton(UI_Modal_Dialog dialog, MessageBoxConfig config, string label, MessageBoxConfig.Button button)
	{
		UI_Modal_Dialog.ButtonAlign align = config.buttonConfig == MessageBoxConfig.ButtonConfig.Triple ? UI_Modal_Dialog.ButtonAlign.AlignVertical : UI_Modal_Dialog.ButtonAlign.AlignHorizontal;
		dialog.RegisterButton(label, align, () =>
		{
			if (config.callback != null)
			{
				config.callback(button);
			}
		});
	}

	/// <summary>
	/// A message dialog that setup fills in (title, text, buttons) when its turn comes.
	/// </summary>
	public void QueueDialog(Action<UI_Modal_Dialog> setup, string dialogName, bool priority = false)
	{
		PendingDialog pending = new PendingDialog { name = dialogName, parentScene = CurrentScene() };
		pending.create = () =>
		{
			UI_Modal_Dialog dialog = CreateDialog(messageDialogPrefab);
			dialog.Setup(string.Empty, string.Empty);
			setup(dialog);
			return dialog;
		};
		Enqueue(pending, priority);
	}

	/// <summary>
	/// A message with one OK button; callback gets Accept.
	/// </summary>
	public void ShowInformationDialog(string title, string text, MessageBoxButtonCallback callback)
	{
		ShowMessageBox(new MessageBoxConfig(title, text, MessageBoxConfig.ButtonConfig.Accept, callback, messageName: "DialogInformation-" + title));
	}

	/// <summary>
	/// Too little premium currency: Yes opens the store's premium currency tab.
	/// </summary>
	public void ShowGoldDialog()
	{
		ShowGoToStoreDialog("DialogNotEnoughGold", "Message Boxes/NOT_ENOUGH_GOLD_TITLE", "Message Boxes/NOT_ENOUGH_GOLD_TEXT", StoreIAPTabType.PremiumCurrency);
	}

	/// <summary>
	/// Too little standard currency: Yes opens the store's standard currency tab.
	/// </summary>
	public void ShowBucksDialog()
	{
		ShowGoToStoreDialog("DialogNotEnoughBucks", "Message Boxes/NOT_ENOUGH_BUCKS_TITLE", "Message Boxes/NOT_ENOUGH_BUCKS_TEXT", StoreIAPTabType.SecondaryCurrency);
	}

	/// <summary>
	/// The store dialog for the first currency of the price the player lacks.
	/// </summary>
	public void ShowInsufficientFundsDialog(CurrencyDict price)
	{
		CurrencyDict balance = dalnevex.soccer.GameStateManager.Instance.GetGameStateProxy(TeamType.User).user.currency.balance;
		if (price != null)
		{
			foreach (KeyValuePair<CurrencyType, int> cost in price)
			{
				int have;
				balance.TryGetValue(cost.Key, out have);
				if (have < cost.Value)
				{
					if (cost.Key == CurrencyType.Premium)
					{
						ShowGoldDialog();
					}
					else
					{
						ShowBucksDialog();
					}
					return;
				}
			}
		}
		ShowBucksDialog();
	}

	/// <summary>
	/// The team holds as many cards as it may; the player has to make room before buying more.
	/// </summary>
	public void ShowCardLimitExceededDialog()
	{
		ShowMessageBox(new MessageBoxConfig("Message Boxes/CARD_LIMIT_TITLE", "Message Boxes/CARD_LIMIT_TEXT",
			MessageBoxConfig.ButtonConfig.Accept, messageName: "DialogCardLimitExceeded").LocalizeText());
	}

	private void ShowGoToStoreDialog(string name, string title, string text, StoreIAPTabType tab)
	{
		MessageBoxButtonCallback goToStore = button =>
		{
			if (button == MessageBoxConfig.Button.Yes)
			{
				ScreenManager.Instance.GoToStore(tab);
			}
		};
		ShowMessageBox(new MessageBoxConfig(title, text, MessageBoxConfig.ButtonConfig.YesNo, goToStore, messageName: name, BackListenButton: MessageBoxConfig.Button.No).LocalizeText());
	}
	#endregion

	#region Custom dialogs
	public void ShowFacebookLikeDialog(Scenes parentScene)
	{
		PendingDialog pending = new PendingDialog { name = "ModalDialog_FacebookLike", parentScene = parentScene };
		pending.create = () => CreateDialog(facebookLikePrefab);
		Enqueue(pending, false);
	}

	public void ShowFacebookLoginDialog(Scenes parentScene, GeneralReward reward)
	{
		PendingDialog pending = new PendingDialog { name = "ModalDialog_FacebookLogin", parentScene = parentScene, reward = reward };
		pending.create = () =>
		{
			ModalDialog_FacebookLogin dialog = CreateDialog(facebookLoginPrefab);
			dialog.SetIncentiveReward(reward);
			return dialog;
		};
		Enqueue(pending, false);
	}

	/// <summary>
	/// The offer as a dialog, with its close button.
	/// </summary>
	public void ShowOfferPackDialog(IStoreOffer offer)
	{
		PendingDialog pending = new PendingDialog { name = "DialogOfferPack-" + offer.GetOfferKey(), parentScene = CurrentScene() };
		pending.create = () =>
		{
			StoreOfferViewModel dialog = CreateDialog(offerPackPrefab);
			dialog.Setup(offer, true);
			return dialog;
		};
		Enqueue(pending, false);
	}
	#endregion

	#region Spinner
	/// <summary>
	/// Shows the waiting spinner, and blocks input, until done returns true.
	/// </summary>
	public void ShowWaitingSpinnerDialog(Func<bool> done)
	{
		StartCoroutine(WaitingSpinner(done));
	}

	private IEnumerator WaitingSpinner(Func<bool> done)
	{
		if (waitingSpinner != null)
		{
			waitingSpinner.SetActive(true);
		}
		while (!done())
		{
			yield return null;
		}
		if (waitingSpinner != null)
		{
			waitingSpinner.SetActive(false);
		}
	}
	#endregion

	#region Stack
	/// <summary>
	/// The device back button goes to the dialog on screen; false when none is shown.
	/// </summary>
	public bool BackButtonSelected()
	{
		if (_dialogStack.Count == 0 || _dialogStack[0].shown == null)
		{
			return false;
		}

		PendingDialog top = _dialogStack[0];
		if (top.messageBox == null)
		{
			return top.shown.BackButtonSelected();
		}

		// A message box closes with the result its config names for the back press.
		MessageBoxConfig config = top.messageBox;
		top.shown.Close();
		if (config.callback != null)
		{
			config.callback(config.ListenForBackButton);
		}
		return true;
	}

	/// <summary>
	/// Drops every dialog, shown or waiting; the shown one is removed without its buttons' calls.
	/// </summary>
	public void PurgeDialogStack()
	{
		foreach (PendingDialog pending in _dialogStack)
		{
			if (pending.shown != null)
			{
				Destroy(pending.shown.gameObject);
			}
		}
		_dialogStack.Clear();
		if (waitingSpinner != null)
		{
			waitingSpinner.SetActive(false);
		}
	}

	private void Enqueue(PendingDialog pending, bool priority)
	{
		if (!string.IsNullOrEmpty(pending.name) && _dialogStack.Exists(d => d.name == pending.name))
		{
			return;
		}

		if (priority && _dialogStack.Count > 0)
		{
			// The dialog on screen stays; a priority dialog comes right after it.
			_dialogStack.Insert(1, pending);
		}
		else
		{
			_dialogStack.Add(pending);
		}
		ShowNext();
	}

	private void ShowNext()
	{
		if (_dialogStack.Count == 0 || _dialogStack[0].shown != null)
		{
			return;
		}

		PendingDialog next = _dialogStack[0];
		UI_Custom_Modal_Dialog dialog = next.create != null ? next.create() : null;
		if (dialog == null)
		{
			_dialogStack.RemoveAt(0);
			ShowNext();
			return;
		}

		next.shown = dialog;
		dialog.DialogName = next.name;
		dialog.Closed += OnDialogClosed;
		dialog.Show();
	}

	private void OnDialogClosed(UI_Custom_Modal_Dialog dialog)
	{
		int index = _dialogStack.FindIndex(d => d.shown == dialog);
		if (index >= 0)
		{
			_dialogStack.RemoveAt(index);
		}
		Destroy(dialog.gameObject);
		ShowNext();
	}

	private T CreateDialog<T>(T prefab) where T : UI_Custom_Modal_Dialog
	{
		if (prefab == null)
		{
			Debug.LogError("ModalDialogManager: no prefab for " + typeof(T).Name, "ModalDialogManager");
			return null;
		}
		T dialog = (T)Instantiate(prefab);
		dialog.transform.SetParent(dialogRoot != null ? dialogRoot : transform, false);
		return dialog;
	}

	private static Scenes CurrentScene()
	{
		return ScreenManager.Instance != null ? ScreenManager.Instance.CurrentScreen : Scenes.None;
	}
	#endregion
}
