using System;
using System.Collections;
using System.Collections.Generic;
using dalnevex.soccer;
using Newtonsoft.Json;
using Sky;
using SportsData;
using UnityEngine;

/// <summary>
/// The boot scene's start-up: registers the install with the Sky server (or finds it registered),
/// syncs the time, brings the tuning up to date and loads the team's state. Runs on Start and again
/// after every RebootEvent. Also times the session and named steps of the boot.
/// </summary>
public class MainBootstrap : MonoBehaviour
{
	/// <summary>
	/// Set while the game restarts after a sync error; cleared when the boot has finished again.
	/// </summary>
	public static bool isRestarting = false;

	private static readonly int sessionStartTicks = Environment.TickCount;
	private static Dictionary<string, int> eventStartTicks = new Dictionary<string, int>();

	/// <summary>
	/// Milliseconds since the app started.
	/// </summary>
	public static int SessionTimeTicks
	{
		get { return Environment.TickCount - sessionStartTicks; }
	}

	public static void StartEvent(string name)
	{
		eventStartTicks[name] = Environment.TickCount;
	}

	/// <summary>
	/// Logs how long the named step took since its StartEvent.
	/// </summary>
	public static void EndEvent(string name)
	{
		int start;
		if (eventStartTicks.TryGetValue(name, out start))
		{
			eventStartTicks.Remove(name);
			Debug.Log(string.Format("Boot: {0} took {1} ms", name, Environment.TickCount - start), "MainBootstrap");
		}
	}

	/// <summary>
	/// True once the last boot has loaded the tuning and the team's state.
	/// </summary>
	public bool BootComplete { get; private set; }

	private EventManager.EventListenerHandle rebootListener;

	void OnEnable()
	{
		rebootListener = EventManager.AddListener<RebootEvent>(OnRebootEvent);
	}

	void OnDisable()
	{
		rebootListener.Remove();
	}

	void Start()
	{
		// The boot scene's AudioController is awake by now: apply the saved music and sound state.
		Options.Init();
		StartCoroutine(Boot());
	}

	private void OnRebootEvent(RebootEvent evt, object target)
	{
		StopAllCoroutines();
		StartCoroutine(Boot());
	}

	private IEnumerator Boot()
	{
		BootComplete = false;
		// Let ManagerBehaviour rebuild the managers first when rebooting.
		yield return null;

		// The Sky reader also picks the subclass of each long-lived event's data.
		var readerSettings = new JsonSerializerSettings(SerializerSettings.ReaderSettings);
		readerSettings.Converters = new List<JsonConverter>(SerializerSettings.ReaderSettings.Converters) { new EventDataConverter() };
		SkySerializer.SetJsonSerializerSettings(SerializerSettings.WriterSettings, readerSettings);

		SkyClient skyClient = SkyApiSports.GetSkyClient();
		bool skyReady = false;
		StartEvent("InitializeSky");
		yield return StartCoroutine(skyClient.InitializeSky(result => skyReady = result));
		EndEvent("InitializeSky");

		if (!skyReady)
		{
			Debug.LogWarning("Boot: the Sky server could not register this install", "MainBootstrap");
			SkyApiSports.HandleError(SkyApiSports.ErrorCode.Network);
			yield break;
		}

		yield return SkyApiSports.SyncTimeWithServer(null);

		GameStateManager gameStateManager = Manager<GameStateManager>.Instance;

		StartEvent("LoadTuning");
		yield return StartCoroutine(gameStateManager.LoadTuning());
		EndEvent("LoadTuning");
		// The app store's products are the tuning's store items.
		PurchaseManager.Instance.InitializeUnibill();

		StartEvent("LoadGameState");
		yield return StartCoroutine(gameStateManager.LoadGameState());
		EndEvent("LoadGameState");

		// The game proper: its scenes beside the boot scene, then the home screen.
		if (Manager<GameStateManager>.Initialized)
		{
			yield return StartCoroutine(ScreenManager.Instance.LoadMain(null));
			ScreenManager.Instance.SetupComplete();
			ScreenManager.Instance.ShowInitialScreen();
		}

		isRestarting = false;
		BootComplete = Manager<GameStateManager>.Initialized;
	}
}
