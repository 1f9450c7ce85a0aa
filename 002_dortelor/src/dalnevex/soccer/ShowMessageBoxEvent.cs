using dortelor.tech.ui;

namespace dalnevex.soccer
{
	/// <summary>
	/// Asks for a message box to be shown with the given settings.
	/// </summary>
	public class ShowMessageBoxEvent : EventManager.BaseEvent
	{
		public MessageBoxConfig config;

		public ShowMessageBoxEvent(MessageBoxConfig config)
		{
			this.config = config;
		}
	}
}
