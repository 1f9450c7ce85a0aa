/*
 * Runs a slot-machine reward screen. It spins three reels, lands them on values that add up to an
 * energy reward, counts the total up on screen, then returns to the store. OnTransitionInComplete
 * builds the reels from the cached SetupParams through InitializeSlots, which spawns pooled views
 * for each reel and precomputes DisplayedValues. PlaySlots then runs PlayRewardAnimation, which
 * reads those values in reel order, so reels must be initialized before a spin. slotItems tracks
 * every spawned view so ClearPrefabs can recycle them, and animating blocks overlapping spins.
 */
using System.Collections;
using System.Collections.Generic;
using dortelor.tech.ObjectPool;
using RandomExtensions = SportsData.RandomExtensions;
using SportsData;
using UnityEngine;

public class UIScreen_SlotMachine : UIScreen {

	public class SetupParams : IModel {
		public string Id { get; set; }

		public GeneralReward reward;
		public StoreIAPTabType comingFrom;

		public SetupParams(GeneralReward reward, StoreIAPTabType comingFrom) {
			Id = "SlotMachineSetupParams";
			this.reward = reward;
			this.comingFrom = comingFrom;
		}
	}

	[SerializeField] private int rewardAmount = 25;
	
	[SerializeField] private Camera slotsCamera;
	[SerializeField] private TMPro.TextMeshProUGUI winAmount;
	[SerializeField] private List<Animation> slotAnimators;
	[SerializeField] private List<SlotAnimationEvent> slot1Parents;
	[SerializeField] private List<SlotAnimationEvent> slot2Parents;
	[SerializeField] private List<SlotAnimationEvent> slot3Parents;
	[SerializeField] private EnergySlotRewardView slotItemPrefab;
	[SerializeField] private List<float> startDelays;
	[SerializeField] private List<float> endDelays;
	[SerializeField] private int amountAnimLength;
	[SerializeField] private Animator animator;
	[SerializeField] private Transform itemOrigins;
	[SerializeField] private float waitBeforeLeaving = 3f;
	[SerializeField] private Animation armAnimation;

	private List<EnergySlotRewardView> slot1Views;
	private List<EnergySlotRewardView> slot2Views;
	private List<EnergySlotRewardView> slot3Views;
	private List<EnergySlotRewardView> slotItems;
	private bool animating;
	private bool jackpot;
	private List<int> DisplayedValues;

	protected override void Awake() {
		base.Awake();
		slotsCamera.gameObject.SetActive(false);
	}

	/// <summary>
	/// The pool of 12 views is created before any reels are filled. When standAlone is set, a
	/// Star-only reward of rewardAmount drives the reels in place of a caller-supplied model.
	/// </summary>
	private void Start() {
		ObjectPool.CreatePool<EnergySlotRewardView>(slotItemPrefab, new ObjectPool.LifetimeRules() {
			requestedPoolSize = 12,
			spawnAsActive = true,
			prefabOnCreate = EnergySlotRewardView.OnOfferCreate,
			prefabOnSpawn = EnergySlotRewardView.OnOfferSpawn,
			prefabOnRecycle = EnergySlotRewardView.OnOfferRecycle
		});

		if(standAlone) {
			GeneralReward reward = new GeneralReward();
			reward.Energy = new Dictionary<EnergyType, int>();
			reward.Energy.Add(EnergyType.Star, rewardAmount);

			InitializeSlots(reward);
			Setup(new SetupParams(reward, StoreIAPTabType.Energy));
		}
	}
	
	/// <summary>
	/// Stopping coroutines here cancels any spin in progress. Clearing animating and jackpot and
	/// resetting the counter to 000 leaves the screen ready for a new reward.
	/// </summary>
	protected override void OnSetup(IModel model, bool cachedModel) {
		SetupParams tempModel = (SetupParams) model;

		animating = false;
		
		StopAllCoroutines();

		jackpot = false;
		winAmount.text = "000";
	    
    }

	private void OnDestroy() {
		slotsCamera.gameObject.SetActive(false);
	}

	/// <summary>
	/// The root camera clears only depth while this screen is shown, and the 2D background and top
	/// menu are hidden. OnPreTransitionOut reverses each of these changes.
	/// </summary>
	public override void OnTransitionInComplete() {
		base.OnTransitionInComplete();

		ScreenManager.Instance.SetTopMenuButtonsState(UIOverlay_TopMenu.GetAllButtons(), UIOverlay_TopMenu.ButtonState.Hidden);
		UIBackgroundCameraManagerBehaviour.Instance.SetBackground2DVisibility(false);
		UIBackgroundCameraManagerBehaviour.Instance.SetRootCameraClearFlags(CameraClearFlags.Depth);
		
		SetupParams model = GetCachedModel<SetupParams>();
		InitializeSlots(model.reward);
	}

	public override void OnPreTransitionOut() {
		base.OnPreTransitionOut();
		UIBackgroundCameraManagerBehaviour.Instance.SetBackground2DVisibility(true);
		UIBackgroundCameraManagerBehaviour.Instance.SetRootCameraClearFlags();
		slotsCamera.gameObject.SetActive(false);
		ClearPrefabs();
		ScreenManager.Instance.SetTopMenuButtonsState(UIOverlay_TopMenu.GetAllButtons(), UIOverlay_TopMenu.ButtonState.Interactive);
	}

	/// <summary>
	/// ClearPrefabs runs first and nulls slotItems, so a fresh list is created before FillSlots
	/// appends to it.
	/// </summary>
	private void InitializeSlots(GeneralReward reward) {
		slotsCamera.gameObject.SetActive(true);
		ClearPrefabs();
		
		for(int i = 0; i < slotAnimators.Count; i++) {
			slotAnimators[i].Play("SlotAnimation_5");
		}
		
        slotItems = new List<EnergySlotRewardView>();

        // Diamond takes priority over Star if the reward holds both.
        EnergyType type = (reward.Energy.ContainsKey(EnergyType.Diamond)) ? EnergyType.Diamond : EnergyType.Star;
        int amount = reward.Energy[type];

        dortelor.tech.hhRandom randomGen = new dortelor.tech.hhRandom();
        FillSlots(slot1Parents, type, randomGen, ref slot1Views);
        FillSlots(slot2Parents, type, randomGen, ref slot2Views);
        FillSlots(slot3Parents, type, randomGen, ref slot3Views);

        // The middle view (index 1) of each reel starts at zero without animation.
        slot1Views[1].SetAmount(0, type, false);
        slot2Views[1].SetAmount(0, type, false);
        slot3Views[1].SetAmount(0, type, false);

        // At 100 or more, every reel lands on zero, and jackpot is set here and cleared only in
        // OnSetup.
        if (amount >= 100) {
            jackpot = true;
            DisplayedValues = new List<int>() { 0, 0, 0 };
        }
        else {
            // The int Range calls exclude portion, and the two fix-ups make the three randoms sum
            // to exactly portion. For amount 25, portion is 5; randoms 3 and 4 sum past 5, so the
            // second becomes 2, and the third stays 0. That yields DisplayedValues [0] followed by
            // 15 and 10 in the order ChooseN returns. The reels then total amount rounded down to
            // a multiple of 5.
            int portion = amount / 5;

            int[] randoms = new int[3];
            randoms[0] = UnityEngine.Random.Range(0, portion);
            randoms[1] = UnityEngine.Random.Range(0, portion);
            randoms[2] = 0;

            if (randoms[0] + randoms[1] > portion) {
                randoms[1] = portion - randoms[0];
            }
            if (randoms[0] + randoms[1] < portion) {
                randoms[2] =  portion - randoms[1] - randoms[0];
            }

            List<int> possibleValues = new List<int>();

	        DisplayedValues = new List<int>();
            for (int i = 0; i < 3; i++) {
                // Zero entries are added first, so any zero reels come before the nonzero ones.
                if (randoms[i] == 0) {
                    DisplayedValues.Add(0);
                }
                else {
                    possibleValues.Add(randoms[i] * 5);
                }
            }

            DisplayedValues.AddRange(((dortelor.tech.IRandom)randomGen).ChooseN(possibleValues, possibleValues.Count));
        }
	}

	/// <summary>
	/// startDelays and endDelays are indexed per reel, so each needs at least as many entries as
	/// slotAnimators.
	/// </summary>
	private IEnumerator PlayRewardAnimation(GeneralReward reward, StoreIAPTabType returnTo) {
		animating = true;
		animator.SetBool("reset", false);
		winAmount.text = "000";
		for (int i = 0; i < slotAnimators.Count; i++) {
			slotAnimators[i].Play("SlotAnimation_5");
		}

		EnergyType type = (reward.Energy.ContainsKey(EnergyType.Diamond)) ? EnergyType.Diamond : EnergyType.Star;
		int amount = reward.Energy[type];

		for (int i = 0; i < slotAnimators.Count; i++) {
			yield return new WaitForSeconds(startDelays[i]);
			slotAnimators[i].Play("SlotAnimation_1");
			if(i == 0) PlayAudio("SpinLoop");
		}

		yield return new WaitForSeconds(1f);

		// Each reel writes its result into a different view index (0, 3, 2), matching the stop
		// clip SlotAnimation_2, _3 or _4 played right after it. DisplayedValues needs an entry for
		// each reel.
		List<EnergySlotRewardView> finalIndex = new List<EnergySlotRewardView>() { slot1Views[0], slot2Views[3], slot3Views[2] };

		for (int i = 0; i < slotAnimators.Count; i++) {
			yield return new WaitForSeconds(endDelays[i]);
			finalIndex[i].SetAmount(DisplayedValues[i], type, true);
			slotAnimators[i].Play("SlotAnimation_" + (i + 2));
			// A zero reel plays its own numbered jackpot landing sound, from LandJackpot01 to
			// LandJackpot03.
			if(DisplayedValues[i] == 0) PlayAudio("LandJackpot0" + (i + 1));
			else PlayAudio("LandRegular");

		}

		StopAudio("SpinLoop");
		
		if (jackpot) {
			PlayAudio("PayoutJackpotSFX");
			PlayAudio("PayoutJackpotCheer");
			animator.SetBool("jackpot", true);
		}
		else {
			PlayAudio("PayoutRegularSFX");
			PlayAudio("PayoutRegularCheer");
			animator.SetBool("regular", true);
		}

		UIOverlay_TopMenu overLay = ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>();
		if (overLay != null) {
			overLay.AddEnergyAnimation(type, itemOrigins.position, amount);
		}

		// The counter animation runs while the top menu plays its energy animation from
		// itemOrigins.
		yield return StartCoroutine(AnimateFinalAmount(amount, amountAnimLength));
		
		yield return new WaitForSeconds(waitBeforeLeaving);

		// The animator flags and animating are reset only after the store transition is requested.
		ScreenManager.Instance.GoToStore(returnTo);
		
		animator.SetBool("jackpot", false);
		animator.SetBool("regular", false);
		animator.SetBool("reset", true);
		animating = false;
	}

	/// <summary>
	/// Lerp progress is 1 - time/length, so with amount 40 and length 2, the counter shows 020
	/// after one second. The loop ends once time drops below zero, before reaching full progress,
	/// so the exact amount is written afterward.
	/// </summary>
	private IEnumerator AnimateFinalAmount(int amount, float length) {
		float time = length;

		while(time >= 0) {
			winAmount.text = Mathf.Lerp(0, amount, 1 - (time / length)).ToString("000");
			time -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		winAmount.text = amount.ToString("000");
	}

	/// <summary>
	/// storage is replaced rather than appended to. Every spawned view also goes into slotItems, so
	/// ClearPrefabs recycles it. Filler values run up to 60 in steps of 5 for Star and up to 40 for
	/// Diamond.
	/// </summary>
	private void FillSlots(List<SlotAnimationEvent> currentSlots, EnergyType type, dortelor.tech.hhRandom random, ref List<EnergySlotRewardView> storage) {
        storage = new List<EnergySlotRewardView>();

        RandomExtensions.SteppedRange values = new RandomExtensions.SteppedRange(new RandomExtensions.SteppedRange.SwrveParams() { High = 60, Step = 5 });
        if (type == EnergyType.Diamond) {
            values = new RandomExtensions.SteppedRange(new RandomExtensions.SteppedRange.SwrveParams() { High = 40, Step = 5 });
        }

        for (int i = 0; i < currentSlots.Count; i++) {
            EnergySlotRewardView newView = slotItemPrefab.Spawn<EnergySlotRewardView>();

            slotItems.Add(newView);
            storage.Add(newView);

            newView.SetRandom(random, values, type);
            currentSlots[i].SetItem(newView);
            // Zeroing the anchored position centres the view on the slot parent that SetItem gave
            // it.
            newView.RectTransform().anchoredPosition = Vector2.zero;
        }
	}

	/// <summary>
	/// Each tracked view goes back to the pool, and nulling the list stops a second call from
	/// recycling the same views again.
	/// </summary>
	private void ClearPrefabs() {
		if (slotItems != null) {
			for (int i = 0; i < slotItems.Count; i++) {
				slotItems[i].Recycle<EnergySlotRewardView>();
            }
		}

        slotItems = null;
	}

	/// <summary>
	/// A press is ignored while a spin is running. The arm animation and Pull sound play only if
	/// armAnimation is assigned.
	/// </summary>
	public void PlaySlots() {
		if(!animating) {
			PlayAudio("Spin!");
			if (armAnimation != null) {
				PlayAudio("Pull");
				armAnimation.Play("SlotMachinePull");
			}

			SetupParams cached = GetCachedModel<SetupParams>();
			StartCoroutine(PlayRewardAnimation(cached.reward, cached.comingFrom));
		}
	}

	/// <summary>
	/// This needs a cached model. It overwrites only the Star entry, so a reward that holds Diamond
	/// still shows its Diamond amount. jackpot is recomputed before the reels are rebuilt and spun.
	/// </summary>
	[ContextMenu("Play Reward Animation")]
	public void PlayDebugData() {
		StopAllCoroutines();

		SetupParams cached = GetCachedModel<SetupParams>();
		cached.reward.Energy[EnergyType.Star] = rewardAmount;
		jackpot = rewardAmount >= 100;

		InitializeSlots(cached.reward);

		StartCoroutine(PlayRewardAnimation(cached.reward, cached.comingFrom));
	}
}   
