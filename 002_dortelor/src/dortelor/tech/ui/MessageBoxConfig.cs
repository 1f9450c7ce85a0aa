/*
 * Describes one message box: title, message, button layout and captions, size, dimming and input
 * blocking, the callback and error details. There are two ways to build one. The parameterless
 * constructor leaves every caption empty so LocalizeText can later treat each text field as a
 * localisation term key and swap in its translation. The full constructor takes the text as given
 * but fills empty accept, yes and no captions with translated defaults. MessageBoxResult reports
 * which Button was pressed.
 */
using dortelor.tech;
using dortelor.tech.ui;
using I2.Loc;

namespace dortelor.tech.ui
{
    public class MessageBoxConfig : IModel
    {
        /// <summary>
        /// Which set of buttons the box shows: a single accept button, a yes/no pair, or three
        /// buttons.
        /// </summary>
        public enum ButtonConfig
        {
            Accept,
            YesNo,
            Triple            
        }

        public enum Size
        {
            Normal,
            Large
        }

		/// <summary>
		/// Identifies a pressed button; Close is also the default that the back key is reported as.
		/// </summary>
		public enum Button
        {
			Close,
            Accept,
            Yes,
            No,
            First,
            Second,
            Third,
            Default
        }


        public string title;
        public string message;
        public bool dimScreen = true;
        public bool blockInput = true;
        public ButtonConfig buttonConfig;
        public MessageBoxButtonCallback callback;
        public string acceptButtonText;
        public string yesButtonText;
        public string noButtonText;
        public string firstButtonText;
        public string secondButtonText;
        public string thirdButtonText;
        public Size size;
        public bool priorityDialog;
        /// <summary>
        /// The button the back key is reported as; both constructors default it to Close.
        /// </summary>
        public Button ListenForBackButton;
        public string messageName;
        public int errorCode;

        /// <summary>
        /// blockInput and priorityDialog are not set here, so they keep their defaults: true from
        /// the field initializer, and false.
        /// </summary>
        public MessageBoxConfig()
        {
            messageName = string.Empty;
            title = string.Empty;
            message = string.Empty;
            size = Size.Normal;
            dimScreen = true;
            buttonConfig = ButtonConfig.Accept;
            acceptButtonText = string.Empty;
            yesButtonText = string.Empty;
            noButtonText = string.Empty;
            firstButtonText = string.Empty;
            secondButtonText = string.Empty;
            thirdButtonText = string.Empty;
            callback = null;
            messageName = string.Empty;
            errorCode = 0;
            Id = "MessageBoxConfig";
            ListenForBackButton = Button.Close;
        }

        public MessageBoxConfig(string title, string message, ButtonConfig buttonConfig, 
            MessageBoxButtonCallback callback = null, 
            string acceptButtonText = "", string yesButtonText = "", string noButtonText = "",
            string firstButtonText = "", string secondButtonText = "", string thirdButtonText = "",
            Size size = Size.Normal, bool dimScreen = true, bool blockInput = true, bool priorityDialog = false, 
            string messageName = "", int errorCode = 0, Button BackListenButton = Button.Close)
        {
            this.title = title;
            this.message = message;            
            this.size = size;
            this.dimScreen = dimScreen;
            this.blockInput = blockInput;
            this.buttonConfig = buttonConfig;
            // Only accept, yes and no get translated fallbacks; the three numbered captions are
            // stored as passed, even if empty.
            this.acceptButtonText = string.IsNullOrEmpty(acceptButtonText) ?    LocalizationManager.GetTermTranslation("Message Boxes/ACCEPT_BUTTON_TEXT") : acceptButtonText;
            this.yesButtonText = string.IsNullOrEmpty(yesButtonText) ?          LocalizationManager.GetTermTranslation("Message Boxes/YES_BUTTON_TEXT") : yesButtonText;
            this.noButtonText = string.IsNullOrEmpty(noButtonText) ?            LocalizationManager.GetTermTranslation("Message Boxes/NO_BUTTON_TEXT") : noButtonText;
            this.firstButtonText = firstButtonText;
            this.secondButtonText = secondButtonText;
            this.thirdButtonText = thirdButtonText;
            this.priorityDialog = priorityDialog;
            this.callback = callback;
            this.messageName = messageName;
            this.errorCode = errorCode;
            Id = "MessageBoxConfig";
            ListenForBackButton = BackListenButton;
        }

        #region IModel members
        /// <summary>
        /// Both constructors set this to "MessageBoxConfig", so instances share one Id unless a
        /// caller changes it.
        /// </summary>
        public string Id { get; set; }
        #endregion

        /// <summary>
        /// A null or empty key gives an empty string instead of a lookup, so captions left blank
        /// stay blank.
        /// </summary>
        private static string L(string key)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;
            return I2.Loc.LocalizationManager.GetTermTranslation(key);
        }

        /// <summary>
        /// Every text field is read as a term key. For example, an empty acceptButtonText becomes
        /// the translation of "Message Boxes/ACCEPT_BUTTON_TEXT", while a non-empty one is
        /// translated as its own key. Returning this lets a caller build the object and localize it
        /// in one expression.
        /// </summary>
        public MessageBoxConfig LocalizeText()
        {
            title = L(title);
            message = L(message);
            acceptButtonText = string.IsNullOrEmpty(acceptButtonText) ? L("Message Boxes/ACCEPT_BUTTON_TEXT") : L(acceptButtonText);
            yesButtonText = string.IsNullOrEmpty(yesButtonText) ? L("Message Boxes/YES_BUTTON_TEXT") : L(yesButtonText);
            noButtonText = string.IsNullOrEmpty(noButtonText) ? L("Message Boxes/NO_BUTTON_TEXT") : L(noButtonText);
            firstButtonText = L(firstButtonText);
            secondButtonText = L(secondButtonText);
            thirdButtonText = L(thirdButtonText);
            return this;
        }
    }

    /// <summary>
    /// Carries only the button that closed the box.
    /// </summary>
    public class MessageBoxResult
    {
        public MessageBoxConfig.Button button;
    }
}
