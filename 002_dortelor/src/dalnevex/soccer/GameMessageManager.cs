using dortelor.tech.ui;

namespace dalnevex.soccer
{
	/// <summary>
	/// Carries the messages the game shows the player: every ShowMessageBoxEvent is handed to the
	/// dialog manager of the loaded scene, or logged when no scene with one is loaded. The last
	/// message stays readable in LastMessage.
	/// </summary>
	public class GameMessageManager : Manager<GameMessageManager>
	{
		public MessageBoxConfig LastMessage { get; private set; }

		public override void Init()
		{
			EventManager.AddListener<ShowMessageBoxEvent>(OnShowMessageBox);
		}

		public override void OnDestroy()
		{
			EventManager.RemoveListener<ShowMessageBoxEvent>(OnShowMessageBox);
		}

		void OnShowMessageBox(ShowMessageBoxEvent evt, object target)
		{
			LastMessage = evt.config;
			Debug.LogWarning(string.Format("Message box '{0}': {1} - {2}", evt.config.messageName, evt.config.title, evt.config.message));

			if (ModalDialogManager.Instance != null)
			{
				ModalDialogManager.Instance.ShowMessageBox(evt.config);
			}
		}
	}
}
