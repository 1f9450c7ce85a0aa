/*
 * Debug overlay drawn with Unity's immediate-mode GUI: a row of tab buttons across the top, a
 * drop-down of the active tab's buttons, and the active tab's own body below. InGameConsole keeps
 * a capped list of log messages that pins errors and exceptions at the front, opens on errors, on
 * a long press or on Z+T, and freezes screen input while open. Tabs supply a menu button, a button
 * list and a DrawTab body; InGameConsoleButtonOption and its subclasses carry a title, a colour
 * and a click action. Awake removes the component right away, and OnDestroy clears Unity's log
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InGameConsole : MonoBehaviour
{
    /// <summary>
    /// One captured log entry, holding Unity's message text, stack trace and severity.
    /// </summary>
    public class ConsoleMessage
    {
        public string condition;
        public string stackTrace;
        public LogType type;

        public ConsoleMessage(string condition, string stackTrace, LogType type)
        {
            this.condition = condition;
            this.stackTrace = stackTrace;
            this.type = type;
        }
    }

    public List<ConsoleMessage> Logs { get { return logs; } }

    private List<ConsoleMessage> logs;
    public int logLimit = 100;
    public int scrollerAdjust = 20;

    public int fontSize = 16;
    public int buttonSize = 25;
    public int minFontSize = 10;
    public int minButtonSize = 25;

    public bool showLogs = true;
    public bool showWarnings = true;
    public bool showErrors = true;

    private GUIStyle _buttonStyle;
    /// <summary>
    /// Shared style for every console button. It is built from GUI.skin, which Unity only allows
    /// inside OnGUI, so the first read must happen while drawing.
    /// </summary>
    public GUIStyle ButtonStyle
    {
        get
        {
            if(_buttonStyle == null)
            {
                _buttonStyle = new GUIStyle(GUI.skin.button);
                _buttonStyle.fixedHeight = buttonSize;
                // Reads the property from inside its own getter. _buttonStyle is already set at
                // this point, so the inner call only applies the settings below and returns; the
                // background is then set on the same style.
                ButtonStyle.normal.background = CustomTexture;
            }
            _buttonStyle.normal.textColor = Color.black;
            // Height and font are refreshed on every read, so the font-size buttons take effect at
            // once. The font is capped at 25: fontSize 30 draws at 25 while buttonSize keeps
            // growing.
            _buttonStyle.fixedHeight = buttonSize;
            _buttonStyle.fontSize = Mathf.Min(25, fontSize);
            return _buttonStyle;
        }
    }

    private Texture2D _customTexture;
    private Texture2D CustomTexture
    {
        get
        {
            if(_customTexture == null)
            {
                // Lazily created 1×1 texture used as the normal button background.
                _customTexture = new Texture2D(1, 1);
            }
            return _customTexture;
        }
    }

    /// <summary>
    /// This field hides the inherited Behaviour.enabled, so it only decides whether the console
    /// draws and holds input; Unity calls Update and OnGUI either way.
    /// </summary>
    public bool enabled;
    public bool showUserInfo;

    public GUIStyle buttons;

    private Rect window;
    private float timer;
    /// <summary>
    /// Count of error and exception entries pinned at the front of logs; trimming never removes
    /// entries below this index.
    /// </summary>
    private int savedErrors;
    private Rect dropDownPosition;
    /// <summary>
    /// Screen rectangle of each tab button from the latest ShowMenu pass, in the same order as
    /// tabOptions.
    /// </summary>
    private List<Rect> StoredRects;

    public bool displayErrors = true;
    private List<InGameConsoleOptionsInterface> tabOptions;
    private List<InGameConsoleButtonOption> buttonOptions;
    private InGameConsoleOptionsInterface activeTab;

    private bool showSubMenu;

    void Awake()
    {
        // Removes the component as soon as it wakes; Unity carries out the destroy later in the
        // frame and then calls OnDestroy.
        Destroy(this);
    }

    public void OnDestroy()
    {
        // Passing null removes whatever handler is registered through this API, not only a handler
        // set by this console.
        Application.RegisterLogCallback(null);
    }

    /// <summary>
    /// Adapter for messages that have no stack trace; they are logged as warnings.
    /// </summary>
    void StacklessLogCallBack(string condition)
    {
        LogCallBack(condition, string.Empty, LogType.Warning);
    }

    void LogCallBack(string condition, string stackTrace, LogType type)
    {
        if(displayErrors)
        {
            if(type == LogType.Exception || type == LogType.Error)
            {
                // Errors whose text contains GLSL do not open the console. Other errors hide logs,
                // warnings and user info and switch to the third tab before opening.
                if(!condition.Contains("GLSL")){

                    showLogs = false;
                    showWarnings = false;
                    showUserInfo = false;
                    activeTab = tabOptions[2];
                    UpdateEnabled(true);
                }
           }
        }
            
        // When every stored entry is a pinned error, so savedErrors equals a non-zero count, new
        // messages are dropped.
        if(savedErrors < logs.Count || logs.Count == 0)
        {
            logs.Add(new ConsoleMessage(condition, stackTrace, type));
        }
        
        // Trimming starts above 100 entries. If the first unpinned entry is an error it becomes
        // pinned, and the entry after it is removed whatever its type. For example, with 101
        // entries and savedErrors 0, a warning at index 0 is removed; an error there sets
        // savedErrors to 1 and index 1 is removed instead.
        if(logs.Count > 100)
        {
            if(logs[savedErrors].type == LogType.Error || logs[savedErrors].type == LogType.Exception) 
            {
                ++savedErrors; // Don't remove any errors, let them stay
            }

            if(savedErrors < logs.Count){
                logs.RemoveAt(savedErrors);
            }
        }
    }

    void Update()
    {
        // This check runs before the timer grows, so holding a touch or the left mouse button for
        // more than five seconds opens the console on the following frame and restarts the count.
        if(timer > 5)
        {
            UpdateEnabled(true);
            timer = 0;
        }

        if(Input.touchCount > 0 || Input.GetMouseButton(0))
        {
            timer += Time.deltaTime;
        }
        else
        {
            // Releasing resets the timer, so the hold must be continuous.
            timer = 0;
        }

        // Z works as a modifier: Z+T toggles the console, and Z+Q calls GoToQuickMatch on the
        // sandbox screen.
        if(Input.GetKey(KeyCode.Z))
        {
            if(Input.GetKeyDown(KeyCode.T))
            {
               UpdateEnabled(!enabled);
            }
            else if(Input.GetKeyDown(KeyCode.Q))
            {
                ScreenManager.Instance.GetScreen<UIScreen_Sandbox>().GoToQuickMatch();
            }
        }
    }

    private bool cachedGlobalInputEnabled = true;
    public void UpdateEnabled(bool newEnabled)
    {
        // Only a real change touches global input, so repeated opens from errors or the long press
        // do not overwrite the cache.
        var enabledChanged = (newEnabled != enabled);
        enabled = newEnabled;

        // Freeze screen input while this console is open
        if (enabledChanged && ScreenManager.Initialized)
        {
            var currentGlobalInputState = ScreenManager.Instance.IsGlobalInputEnabled();
            if(enabled)
            {
                // If input is already off when the console opens, it is left alone and the cache
                // is not written.
                if(currentGlobalInputState)
                {   
                    cachedGlobalInputEnabled = currentGlobalInputState;
                    ScreenManager.Instance.ToggleGlobalInput(false);
                }
            }
            else if (!currentGlobalInputState)
            {
                // The cache is only ever written with true, so closing turns input back on
                // whenever it is found off.
                ScreenManager.Instance.ToggleGlobalInput(cachedGlobalInputEnabled);
            }
        }
    }

    void OnGUI()
    {
        if(enabled)
        {
            GUI.backgroundColor = Color.black;
            // The area covers the whole screen, with the skin's box style behind the menu row and
            // the tab body.
            GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height), GUI.skin.box);
            Display();
            GUILayout.EndArea();

            // The drop-down is drawn after EndArea using absolute rectangles. It reuses the tab
            // rectangle that ShowMenu stored earlier in this same OnGUI call, which lines up
            // because the area starts at 0,0.
            if(showSubMenu)
            {
                var tabIndex = tabOptions.FindIndex(test => test == activeTab);
                DisplayDropDown(activeTab.GetButtonsList(), StoredRects[tabIndex]);
            }
        }
    }

   
    private void Display()
    {        
        ShowMenu();

        GUI.backgroundColor = Color.white;
        GUILayout.BeginVertical();

        GUIStyle log = new GUIStyle();
        log.normal.textColor = Color.white;
        log.fontSize = fontSize;

        activeTab.DrawTab();
        
        GUILayout.EndVertical();
    }

    private void ShowMenu()
    {
        GUILayout.BeginHorizontal();
        GUI.backgroundColor = Color.black;

        // Rebuilt on every GUI pass, so it always holds exactly one entry per current tab.
        StoredRects = new List<Rect>();

        for(int i = 0, count = tabOptions.Count; i < count; ++i)
        {
            // Called on every pass; the tab may return a new option object each time, as both tabs
            // in this file do.
            var button = tabOptions[i].GetMenuOption();

            if(activeTab == tabOptions[i])
            {
                GUI.backgroundColor = Color.cyan;
            }
            else
            {
                GUI.backgroundColor = button.background;
            }

            if(GUILayout.Button(button.title, ButtonStyle))
            {
                // A second click on the active tab closes its drop-down only if the tab agrees
                // through HideMenuOptions. Any other click opens the drop-down for the clicked
                // tab.
                if(activeTab == tabOptions[i] && showSubMenu && activeTab.HideMenuOptions())
                {
                    showSubMenu = false;
                }
                else
                {
                    showSubMenu = true;
                }

                activeTab = tabOptions[i];
                // The tab's own action runs after the tab becomes active.
                button.CallAction();
            }

            // Recorded for every tab, clicked or not, so StoredRects stays aligned with
            // tabOptions.
            StoredRects.Add(GUILayoutUtility.GetLastRect());
        }
        
        GUILayout.EndHorizontal();
    }

    public void DisplayDropDown(List<InGameConsoleButtonOption> buttons, Rect position)
    {        
        // An empty list closes the drop-down from the next pass on; this pass simply draws
        // nothing.
        if(buttons.Count == 0)
        {
            showSubMenu = false;
        }

        // The first drop-down button sits buttonSize + 25 pixels below the tab's top, and each
        // further button sits 1.5 × buttonSize lower. With buttonSize 25 and the tab at y 5, the
        // buttons land at 55, 92.5 and 130.
        var buttonPosition = new Rect(position.x, position.y + buttonSize + 25, position.width, buttonSize); 

        for(int i = 0, count = buttons.Count; i < count; ++i)
        {
            GUI.backgroundColor = buttons[i].background;
            if(GUI.Button(new Rect(buttonPosition.x, buttonPosition.y + (i * buttonSize * 1.5f), buttonPosition.width, buttonPosition.height), buttons[i].title, ButtonStyle))
            {
                buttons[i].CallAction();
            }
        }
    }

    public void ClearStoredErrors()
    {
        // Drops the pinned errors at the front of logs and unpins them, so trimming can once again
        // remove entries from index 0.
        logs.RemoveRange(0, savedErrors);
        savedErrors = 0;
    }

}

/// <summary>
/// Clickable entry for the menu row or a drop-down: a title, a background colour, and an action
/// that receives the option itself.
/// </summary>
public class InGameConsoleButtonOption
{
    public string title;
    public Action<InGameConsoleButtonOption> action;
    public Color background = Color.white;

    public virtual void CallAction()
    {
        if(action != null)
            action(this);
    }

    public virtual void DrawButton(InGameConsole console)
    {
        GUI.backgroundColor = background;

        if(GUILayout.Button(title, console.ButtonStyle))
        {
            CallAction();
        }
        // Fixed 50-pixel gap after each button in a layout list.
        GUILayout.Space(50);
    }
}

/// <summary>
/// Button with two cycling selectors, one for each enum type; GetFirstEnum and GetSecondEnum read
/// back the chosen values.
/// </summary>
public class InGameConsoleButtonEnumsOption<T1, T2> : InGameConsoleButtonOption
{
    public T1[] Enums1;

    public T2[] Enums2;

    private int currentEnum1;
    private int currentEnum2;

    public InGameConsoleButtonEnumsOption()
    {
        // T1 and T2 must be enum types, because Enum.GetValues throws for anything else.
        Enums1 = (T1[])Enum.GetValues(typeof(T1));
        Enums2 = (T2[])Enum.GetValues(typeof(T2));
    }

    public override void DrawButton(InGameConsole console)
    {
        GUI.backgroundColor = background;
        
        if(GUILayout.Button(title, console.ButtonStyle))
        {
            CallAction();
        }
        GUILayout.Space(50);

        GUILayout.BeginHorizontal();
        if(GUILayout.Button(Enums1[currentEnum1].ToString(), console.ButtonStyle))
        {
            currentEnum1++;
            // Advancing past the end, or onto a member named count or none in any letter case,
            // wraps back to index 0. For an enum {A, B, Count}, clicks go A, B, A. Members after a
            // Count or None are never reached, and index 0 is shown even if it has one of those
            // names.
            if(currentEnum1 >= Enums1.Length || IsNotValid(Enums1[currentEnum1].ToString()))
                currentEnum1 = 0;
        }

        if(GUILayout.Button(Enums2[currentEnum2].ToString(), console.ButtonStyle))
        {
            currentEnum2++;
            if(currentEnum2 >= Enums2.Length || IsNotValid(Enums2[currentEnum2].ToString()))
                currentEnum2 = 0;
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(50);
    }

    private bool IsNotValid(string enumName)
    {
        return enumName.ToLower() == "count" || enumName.ToLower() == "none";
    }

    public T1 GetFirstEnum()
    {
        return Enums1[currentEnum1];
    }

    public T2 GetSecondEnum()
    {
        return Enums2[currentEnum2];
    }
}

/// <summary>
/// Option that opens a nested list of buttons, or steps back when that list is already showing.
/// </summary>
public class InGameConsoleButtonSubMenu : InGameConsoleButtonOption
{
    public List<InGameConsoleButtonOption> buttonOptions;
    InGameConsoleSubMenuInterface parent;

    public InGameConsoleButtonSubMenu(InGameConsoleSubMenuInterface parent)
    {
        this.parent = parent;

        // The lambda reads buttonOptions at click time, so the list may be filled after
        // construction.
        action = (button) =>
        {
            if( parent.CurrentlyActive( buttonOptions ) )
            {
                parent.StepBack();
            }

            else
            {
                // Pushes this button onto the parent's history, then shows its list.
                parent.AddToMenuHistory( this );
                parent.SetActiveButtonList( buttonOptions );
            }
        };
    }
}


/// <summary>
/// Tab whose menu button closes the console; it has no drop-down entries and no body.
/// </summary>
public class ConsoleExitTab : InGameConsoleOptionsInterface
{
    InGameConsole console;

    public ConsoleExitTab(InGameConsole console)
    {
        this.console = console;
    }

    public List<InGameConsoleButtonOption> GetButtonsList()
    {
        // Returns a fresh empty list on each call, which makes DisplayDropDown close the
        // drop-down.
        return new List<InGameConsoleButtonOption>();
    }

    public InGameConsoleButtonOption GetMenuOption()
    {
        return new InGameConsoleButtonOption()
        {
            title = "Exit",
            action = (option) =>
            {
                console.UpdateEnabled(false);
            },

        background = Color.red};
    }

    public void DrawTab()
    {

    }

    public bool HideMenuOptions()
    {
        return true;
    }
}

/// <summary>
/// Tab for font and button size, captured screen and game state, and team details.
/// </summary>
public class ConsoleVisualsTab : InGameConsoleOptionsInterface
{
    #region Const Variables

    /// <summary>
    /// Title wrapper for each captured section: GAME STATE becomes *** GAME STATE *** followed by a
    /// blank line.
    /// </summary>
    private const string USER_INFO_REGION_TITLE_FORMAT = "*** {0} ***\n\n";
    private const string USER_INFO_REGION_DELIIMETER = "==================================================\n";

    #endregion

    public int minFontSize;
    public int minButtonSize;

    private Vector2 scrollPosition;
    private InGameConsole console;
    private List<InGameConsoleButtonOption> buttonOptions;
    private JiraInterface jiraInterface;

    /// <summary>
    /// Captured text stays blank until the matching capture button is pressed.
    /// </summary>
    private string cachedUserGameStateData = string.Empty;
    private string cachedUserNavigationData = string.Empty;
    private string cachedUserPreviousScreensData = string.Empty;
        
    public ConsoleVisualsTab(InGameConsole console, int minFontSize, int minButtonSize)
    {
        this.console = console;
        this.minFontSize = minFontSize;
        this.minButtonSize = minButtonSize;

        jiraInterface = new JiraInterface(console);

        buttonOptions = new List<InGameConsoleButtonOption>();
        buttonOptions.Add(new InGameConsoleButtonOption()
        {
            title = "Decrease Font--",
            action = (button) =>
            {                    
                // Both sizes shrink by one per click but never below the minimums passed to the
                // constructor.
                console.fontSize = Mathf.Max(console.fontSize - 1, minFontSize);
                console.buttonSize = Mathf.Max(minButtonSize, console.buttonSize - 1);
            }
        });
        buttonOptions.Add(new InGameConsoleButtonOption()
        {
            title = "Increase Font++",
            action = (button) =>
            {
                // There is no upper bound here; ButtonStyle caps the button font at 25, while the
                // body text keeps growing.
                console.fontSize++;
                console.buttonSize++;
            }
        });

        buttonOptions.Add( new InGameConsoleButtonOption
        {
           title = "Capture Screen State" ,
           action = CaptureScreenState
        });

        buttonOptions.Add( new InGameConsoleButtonOption
        {
           title = "Capture Game State" ,
           action = CaptureGameState
        });
    }

    public List<InGameConsoleButtonOption> GetButtonsList()
    {
        return buttonOptions;
    }

    public InGameConsoleButtonOption GetMenuOption()
    {
        return new InGameConsoleButtonOption()
        {
            title = "Visuals",
            action = (button) =>
            {
                console.showUserInfo = true;
            }
        };
    }

    public void DrawTab()
    {
        GUIStyle log = new GUIStyle();
        log.normal.textColor = Color.white;
        log.fontSize = console.fontSize;

        // Draw Jira Panel
        jiraInterface.DrawDisplay(log);

        // Team details are skipped silently when the game state manager, its proxy or its user is
        // missing.
        TeamInformation(log);

        // Scroll view of state data strings
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.MinWidth(Screen.width - 100), GUILayout.MinHeight(Screen.height - 100));
        GUILayout.Label(cachedUserPreviousScreensData, log);
        GUILayout.Label(cachedUserNavigationData, log);
        GUILayout.Label(cachedUserGameStateData, log);
        GUILayout.EndScrollView();
    }

    public void CaptureScreenState(InGameConsoleButtonOption button)
    {
        // Each capture replaces its section with a delimiter line, a title, and then the manager's
        // text.
        cachedUserNavigationData = USER_INFO_REGION_DELIIMETER;
        cachedUserNavigationData += string.Format(USER_INFO_REGION_TITLE_FORMAT, "USER NAVIGATION");
        cachedUserNavigationData += ScreenManager.Instance.GetUserNavigationString();

        cachedUserPreviousScreensData = USER_INFO_REGION_DELIIMETER;
        cachedUserPreviousScreensData += string.Format(USER_INFO_REGION_TITLE_FORMAT, "PREVIOUS SCREEN(S)");
        cachedUserPreviousScreensData += ScreenManager.Instance.GetPreviousScreensString();
    }

    public void CaptureGameState(InGameConsoleButtonOption button) 
    {            
        cachedUserGameStateData = USER_INFO_REGION_DELIIMETER;
        cachedUserGameStateData += string.Format(USER_INFO_REGION_TITLE_FORMAT, "GAME STATE");
        // Serialises the game state proxy to JSON at the moment of the click.
        cachedUserGameStateData += dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance.GetGameStateProxy().ToJson();
    }

    static void TeamInformation(GUIStyle log)
    {
        var gameStateManager = dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance;
        if (gameStateManager == null) return;

        var gameState = gameStateManager.GetGameStateProxy();

        if (gameState == null) return;

        var user = gameState.user;
        if (user == null) return;

        GUILayout.Label("Team ID: " + gameState.id, log);
        GUILayout.Label("Private Code: " + user.privateCode, log);
    }

    public bool HideMenuOptions()
    {
        return true;
    }
}
