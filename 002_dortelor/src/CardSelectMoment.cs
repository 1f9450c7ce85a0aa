/*
 * Drives one card-selection slot in a match moment: it docks an opponent card and a player card,
 * lets the player card be clicked or swapped with another slot, and once locked shows the skill
 * difference in color. Init must run first, because it fills the state the other methods read: the
 * moment, card parameters, callbacks, the opponent's skill sum and the per-stat child objects of
 * both cards. After LockSelection the delta and difficulty level are fixed, and OnDeltaVisible,
 * OnCardsCollide and OnCardBattleFinished present the result. Cleanup undoes what Init wired up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SportsData;
using dalnevex.soccer;

public class CardSelectMoment : MonoBehaviour
{
    // Skill Highlights
    public static readonly Color HIGHLIGHT_SKILL_COLOR = new Color(0.52f, 0.73f, 0.92f);
    public static readonly Color DEFAULT_SKILL_COLOR = new Color(0.99f, 0.98f, 0.62f);
    public static readonly Color HIGHLIGHT_SKILL_HIGH_COLOR = new Color(0.984f, 0.768f, 0.059f);

    // Constants
    public static readonly float FADE_DURATION = 0.2f;
    public static readonly Color PROBABILITY_START_COLOR = Color.white;
    public static readonly Color PROBABILITY_POSITIVE_COLOR = Color.green;
    public static readonly Color PROBABILITY_NEGATIVE_COLOR = Color.red;
    public static readonly float DEFAULT_PROBABILITY_VALUE = 0.0f;
    public static readonly string DEFAULT_PROBABILITY_TEXT = DEFAULT_PROBABILITY_VALUE.ToString();

    /// <summary>
    /// Parent path under a card view where each stat's child object lives; FindSkillGOs puts it in
    /// front of every stat name.
    /// </summary>
    private const string STAT_PATH = "Text/";

    // Inspector
    [SerializeField] public CardProxy OpponentCard;
    [SerializeField] public GameObject OpponentCardBackingGO;
    [SerializeField] public CardProxy PlayerCard;
    [SerializeField] public float SpinTime = 1.0f;
    [SerializeField] public SkewedImage DeltaBGImage;
    [SerializeField] public TMPro.TextMeshProUGUI DeltaValueText;
    [SerializeField] public TMPro.TextMeshProUGUI ProbabilityValueText;
    [SerializeField] public UnityEngine.UI.Image StateImage;
    [SerializeField] public UnityEngine.UI.Button LockSwapButton;
    [SerializeField] public GameObject MomentDelta;
    [SerializeField] public UnityEngine.UI.Image SkipResultBackground;
    [SerializeField] public TMPro.TextMeshProUGUI SkipResultText;
    [SerializeField] public UnityEngine.UI.Image SkipOvertimeTab;
    [SerializeField] public TMPro.TextMeshProUGUI MomentTypeLong;
    [SerializeField] public TMPro.TextMeshProUGUI MomentTypeShort;

    // Private Init Parameters
    private System.Action<PlayerData> _onClickCB;
    private System.Action _onCardBattleCB;
    private bool _locked;
    private CardTypes.CardInitParams _cardParams;

    // Cached citizens
    private MatchFlowData.Moment _moment = (MatchFlowData.Moment)(-1);
    private DifficultyLevel _finalDiffLevel;
    /// <summary>
    /// Current stat gradient of the player card; SwapCards exchanges it between slots together with
    /// the player data.
    /// </summary>
    private Color _currentSkillColor = HIGHLIGHT_SKILL_COLOR;
    /// <summary>
    /// Opponent skill value, captured once in Init; every delta is the current player's skill value
    /// minus this.
    /// </summary>
    private int _opponentSum = 0;
    private List<GameObject> _playerSkillGOs = new List<GameObject>();
    private List<GameObject> _opponentSkillGOs = new List<GameObject>();

    public MatchFlowData.Moment Moment { get { return this._moment; } }
    public DifficultyLevel DifficultyLevel { get { return this._finalDiffLevel; } }

    /// <summary>
    /// Reverses Init: removes the button listener and hands both docked cards back. Call it before
    /// a new Init so the listener is not added twice.
    /// </summary>
    public void Cleanup()
    {
        MomentDelta.SetActive(false);
        LockSwapButton.onClick.RemoveListener(OnPlayerCardButtonClick);
        _opponentSkillGOs.Clear();
        OpponentCard.ReturnDockedCardToManager();
        _playerSkillGOs.Clear();
        PlayerCard.ClearCallback();
        PlayerCard.ReturnDockedCardToManager();
    }

    /// <summary>
    /// Coroutine that sets up both cards over two frames. The opponent comes first, hidden and with
    /// events blocked; after one frame the player card follows, with click handling. Both cards
    /// must expose the same set of stat children, which the assert checks, because SetCardsEnabled
    /// walks both lists by the player list's count.
    /// </summary>
    public IEnumerator Init(PlayerData opponentData, PlayerData playerData, MatchFlowData.Moment moment, int totalSeconds, CardTypes.CardInitParams cardInitParams, System.Action<PlayerData> clickCB, System.Action onCardBattleCB)
    {
        _moment = moment;
        _cardParams = cardInitParams;
        SetMoment(moment);

        _opponentSum = opponentData.GetSkillValue();

        MomentDelta.GetComponent<Animator>().enabled = true;
        MomentDelta.GetComponent<Animator>().SetTrigger("Reset");

        OpponentCard.DockCard(opponentData, cardInitParams);
        OpponentCard.GetDockedPlayerCardView().SetStatColorGradient(HIGHLIGHT_SKILL_COLOR);
        OpponentCard.GetDockedPlayerCardView().BlockEvents(true);
        HideOpponentCard();
        FindSkillGOs(_opponentSkillGOs, OpponentCard.GetDockedPlayerCardView());

        yield return null;

        PlayerCard.Setup<PlayerCardView>(OnPlayerCardClick);
        PlayerCard.DockCard(playerData, cardInitParams);
        PlayerCard.GetDockedPlayerCardView().BlockEvents(true);
        FindSkillGOs(_playerSkillGOs, PlayerCard.GetDockedPlayerCardView());

        Debug.Assert(_playerSkillGOs.Count == _opponentSkillGOs.Count, "Player and Opponent Total Skill Count Differs! (" + _playerSkillGOs.Count + " vs. " + _opponentSkillGOs.Count + "!");

        this._onClickCB = clickCB;
        this._locked = false;
        this._onCardBattleCB = onCardBattleCB;
        // Creates the event when the button has none, so AddListener has something to attach to.
        if(this.LockSwapButton.onClick == null)
            this.LockSwapButton.onClick = new UnityEngine.UI.Button.ButtonClickedEvent();
        this.LockSwapButton.onClick.AddListener(OnPlayerCardButtonClick);

        DeltaBGImage.gameObject.SetActive(false);

        yield return null;
    }

    /// <summary>
    /// Refills the list in kStatNames order; every stat name must have a matching child under Text/
    /// on the card view.
    /// </summary>
    private static void FindSkillGOs(List<GameObject> skillGOs, PlayerCardView playerCardView)
    {
        skillGOs.Clear();
        for(int i=0;i<CardBattleFlow.kStatNames.Length;i++)
        {
            skillGOs.Add(playerCardView.transform.FindChild(STAT_PATH + CardBattleFlow.kStatNames[i]).gameObject);
        }
    }

    public static string GetMomentCalloutText(MatchFlowData.Moment moment, bool shortString = false)
    {
        // The key is the prefix plus the enum name, so for a moment named M the short form is
        // MOMENT_CALLOUT_SHORT_M, looked up in the Card Battle table.
        string key = shortString ? "MOMENT_CALLOUT_SHORT_" : "MOMENT_CALLOUT_";
        return LocalizationHelper.Localize(key + moment.ToString(), "Card Battle");
    }

    private void SetMoment(MatchFlowData.Moment moment)
    {
        MomentTypeLong.text = GetMomentCalloutText(moment);
        MomentTypeShort.text = GetMomentCalloutText(moment, true);
    }

    /// <summary>
    /// Both click paths forward the docked player to the Init callback, and do nothing once the
    /// selection is locked or when no callback was given.
    /// </summary>
    private void OnPlayerCardButtonClick()
    {
        if(_onClickCB != null && !_locked)
        {
            _onClickCB(this.PlayerCard.GetDockedPlayerCardView().GetPlayerData());
        }
    }

    private void OnPlayerCardClick(PlayerCardView playerCardView)
    {
        if(_onClickCB != null && !_locked)
        {
            _onClickCB(playerCardView.GetPlayerData());
        }
    }

    /// <summary>
    /// Locks only once; later calls just log an error. It reveals the delta panel, writes the delta
    /// with a sign (5 gives +5, -3 stays -3, 0 shows 0 in green) and fixes the difficulty level
    /// that OnCardsCollide reads.
    /// </summary>
    public void LockSelection(InteractiveTutorialData tutData)
    {
        if(!_locked)
        {
            _locked = true;

            OpponentCardBackingGO.SetActive(false);
            this.DeltaBGImage.gameObject.SetActive(true);

            int delta = GetDelta();
            string deltaText = delta.ToString();
            string deltaTextFinal = (delta > 0 ? ("+" + deltaText) : deltaText);
            DeltaValueText.text = deltaTextFinal;
            DeltaValueText.color = (delta >= 0 ? Color.green : Color.red);

            _finalDiffLevel = MatchFlowUtil.GetDifficultyLevel(delta, DifficultyLevel.VERY_EASY);

            // The probability readout starts at the default 0 in white; OnDeltaVisible animates it
            // to the delta.
            ProbabilityValueText.color = GetTextColor(DEFAULT_PROBABILITY_VALUE);
            ProbabilityValueText.text = DEFAULT_PROBABILITY_TEXT;
        }
        else
        {
            Debug.LogError("Already locked!", gameObject);
        }
    }

    public static Color GetTextColor(float value)
    {
        Color result = PROBABILITY_START_COLOR;
        if(value < DEFAULT_PROBABILITY_VALUE)
            result = PROBABILITY_NEGATIVE_COLOR;
        else if(value != DEFAULT_PROBABILITY_VALUE)
            result = PROBABILITY_POSITIVE_COLOR;

        return result;
    }

    /// <summary>
    /// Counts the readout from startValue to endValue over duration seconds, fading the color from
    /// white to the color of the delta's sign. Mathf.Lerp clamps alpha at 1, and the loop also
    /// breaks once the time has run out, so it ends even if the exact end value is never hit. For 0
    /// to 5 over 0.5 s, after 0.1 s alpha is 0.2 and the text reads +1. A duration of zero or less
    /// changes nothing.
    /// </summary>
    private IEnumerator InterpolateProbability(float startValue, float endValue, float duration)
    {
        float startTime = Time.time;
        float currentValue = startValue;
        Vector3 startColor = GetTextColor(DEFAULT_PROBABILITY_VALUE).ToVector();
        Vector3 endColor = GetTextColor(endValue - startValue).ToVector();

        if(duration > 0)
        {
            while(currentValue != endValue)
            {
                float elapsed = (Time.time - startTime);
                float alpha = (elapsed / duration);
                currentValue = Mathf.Lerp(startValue, endValue, alpha);
                ProbabilityValueText.text = (currentValue > 0 ? "+" : string.Empty) + Mathf.RoundToInt(currentValue);
                Vector3 currentColor = Vector3.Lerp(startColor, endColor, alpha);
                ProbabilityValueText.color = currentColor.ToColor();
                if((Time.time - startTime) > duration)
                {
                    break;
                }
                yield return null;
            }
        }
    }

    public void OnCardsCollide()
    {
        // The level is shifted by two before matching, so each label matches the level two steps
        // below it in the enum's numbering; levels that reach no label play no sound.
        switch(_finalDiffLevel + 2)
        {
        case SportsData.DifficultyLevel.INSANE:
        case SportsData.DifficultyLevel.SUPER_HARD:
            PlayAudio("MFCS_ResultGreen");
            break;
        case SportsData.DifficultyLevel.VERY_HARD:
            PlayAudio("MFCS_ResultYellow");
            break;
        case SportsData.DifficultyLevel.HARD:
        case SportsData.DifficultyLevel.MEDIUM:
            PlayAudio("MFCS_ResultRed");
            break;
        }
    }

    public void OnCardBattleFinished()
    {
        // Invokes the callback given to Init, which must not be null.
        this._onCardBattleCB();
    }

    public void OnMomentSelected()
    {
    }

    public void OnDeltaVisible()
    {
        // Player stats turn green and opponent stats red when the player leads, and the reverse
        // when the player trails; a tie leaves both white. For 40 against 35 the readout counts up
        // to +5.
        StartCoroutine(InterpolateProbability(DEFAULT_PROBABILITY_VALUE, GetDelta(), 0.5f));

        int playerSkillTotal = GetPlayerSkillTotal();
        Color playerColor = GetTextColor(playerSkillTotal - _opponentSum);
        Color opponentColor = GetTextColor(_opponentSum - playerSkillTotal);
        PlayerCard.GetDockedPlayerCardView().SetStatColorGradient(playerColor);
        OpponentCard.GetDockedPlayerCardView().SetStatColorGradient(opponentColor);
    }

    private int GetDelta()
    {
        return GetPlayerSkillTotal() - _opponentSum;
    }

    public float GetProbability()
    {
        float soccerprob = Interactivity.FootballGameScript.GetTargetProbability(TargetTypes.Nil, PlayerCard.GetDockedPlayerCardView().GetPlayerData(), GetDelta());
        return soccerprob;
    }

    /// <summary>
    /// Does nothing unless both cards have docked views. Disabling fades masks in over the cards
    /// and hides each stat child; enabling fades the masks out, shows the stats and hides the
    /// upgrade stat on both cards.
    /// </summary>
    public void SetCardsEnabled(bool enabled, bool updateSkills = true)
    {
        if(this.PlayerCard != null && PlayerCard.GetDockedPlayerCardView() != null && this.OpponentCard != null && OpponentCard.GetDockedPlayerCardView() != null)
        {
            SetPlayerCardEnabled(enabled);
            SetOpponentCardEnabled(enabled);

            if(updateSkills)
            {
                for(int i=0;i<_playerSkillGOs.Count;i++)
                {
                    if(_playerSkillGOs[i].activeSelf != enabled)
                        _playerSkillGOs[i].SetActive(enabled);
                    if(_opponentSkillGOs[i].activeSelf != enabled)
                        _opponentSkillGOs[i].SetActive(enabled);
                }

                // Only hide when we re-enable
                if(enabled)
                {
                    OpponentCard.GetDockedPlayerCardView().SetUpgradeStatActive(false);
                    PlayerCard.GetDockedPlayerCardView().SetUpgradeStatActive(false);
                }
            }
        }
    }

    public void SetPlayerCardEnabled(bool enabled)
    {
        if(enabled)
            PlayerCard.GetDockedPlayerCardView().FadeMaskOut(FADE_DURATION);
        else
            PlayerCard.GetDockedPlayerCardView().FadeMaskIn(FADE_DURATION);
    }

    public void SetOpponentCardEnabled(bool enabled)
    {
        if(enabled)
            OpponentCard.GetDockedPlayerCardView().FadeMaskOut(FADE_DURATION);
        else
            OpponentCard.GetDockedPlayerCardView().FadeMaskIn(FADE_DURATION);
    }

    public int GetPlayerSkillTotal()
    {
        return GetPlayerSkillTotal(this);
    }

    public int GetOpponentSkillTotal()
    {
        return _opponentSum;
    }

    /// <summary>
    /// Reads the skill value of whichever player is docked now, so it follows swaps, while the
    /// opponent sum stays as Init set it.
    /// </summary>
    public int GetPlayerSkillTotal(CardSelectMoment srcMoment)
    {
        PlayerData playerData = GetPlayerData();
        int total = playerData.GetSkillValue();
        return total;
    }

    public void GetSkillTotals(out int playerSkillTotal, out int opponentSkillTotal)
    {
        playerSkillTotal = GetPlayerSkillTotal();
        opponentSkillTotal = _opponentSum;
    }

    public void PresentSelection()
    {
        DeltaBGImage.gameObject.SetActive(false);
    }

    public void UpdateHighlightState(CardSelectMoment src, bool highestSkillTotal)
    {
    }

    /// <summary>
    /// Checks only that src's player role is allowed by the rule of dst's moment.
    /// </summary>
    public static bool ValidSwap(CardSelectMoment src, CardSelectMoment dst)
    {
        MatchFlowData.MomentRule rule = MatchFlowBehaviour.GetMatchFlowData().MomentRules[dst._moment];
        bool result = rule.ValidPlayerRoles.Contains(src.GetPlayerData().role);
        return result;
    }

    /// <summary>
    /// When the swap is valid, exchanges the docked players and their stat colors between the two
    /// slots, reapplying each color to the card that now holds it; returns whether it swapped.
    /// </summary>
    public static bool SwapCards(CardSelectMoment src, CardSelectMoment dst)
    {
        bool swapped = ValidSwap(src, dst);
        if(swapped)
        {
            PlayerData srcPlayer = src.GetPlayerData();
            src.SetPlayerData(dst.GetPlayerData());
            dst.SetPlayerData(srcPlayer);
            Color tempColor = dst._currentSkillColor;
            dst.PlayerCard.GetDockedPlayerCardView().SetStatColorGradient(src._currentSkillColor);
            dst._currentSkillColor = src._currentSkillColor;
            src.PlayerCard.GetDockedPlayerCardView().SetStatColorGradient(tempColor);
            src._currentSkillColor = tempColor;
        }
        return swapped;
    }

    public PlayerData GetOpponentData()
    {
        return OpponentCard.GetDockedPlayerCardView().GetPlayerData(TeamType.AWAY);
    }

    public PlayerData GetPlayerData()
    {
        return PlayerCard.GetDockedPlayerCardView().GetPlayerData();
    }

    private void SetPlayerData(PlayerData player)
    {
        (PlayerCard.GetDockedPlayerCardView() as PlayerCardView).UpdateView(player, _cardParams);
    }

    public void PlayAudio(string audioEvent)
    {
        // Plays only when an AudioController instance exists, so the slot still runs in scenes
        // without one.
        if(SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
        {
            AudioController.Play(audioEvent);
        }
    }

    /// <summary>
    /// Show and hide change only the docked view's CanvasGroup alpha; the card stays active.
    /// </summary>
    public void ShowOpponentCard()
    {
        OpponentCard.GetDockedPlayerCardView().GetComponent<CanvasGroup>().alpha = 1.0f;
    }

    public void HideOpponentCard()
    {
        OpponentCard.GetDockedPlayerCardView().GetComponent<CanvasGroup>().alpha = 0.0f;
    }

    public void ShowPlayerCard()
    {
        PlayerCard.GetDockedPlayerCardView().GetComponent<CanvasGroup>().alpha = 1.0f;
    }

    public void HidePlayerCard()
    {
        PlayerCard.GetDockedPlayerCardView().GetComponent<CanvasGroup>().alpha = 0.0f;
    }
}
