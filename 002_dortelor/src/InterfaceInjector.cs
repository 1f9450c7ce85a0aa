using System;
using System.Collections.Generic;
using ClientInterfaces;
using dalnevex.soccer;
using SportsData;

/// <summary>
/// Hands the screens the implementations of the model interfaces they work through. By default
/// IDailyChallenge is a DailyChallengeModel and IStoreOfferModel a StoreOfferModel over the
/// player's game state, made on each request so they see the current state; Register puts
/// another implementation in place (a test's, say).
/// </summary>
public static class InterfaceInjector
{
	private static readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();

	static InterfaceInjector()
	{
		Register<IDailyChallenge>(() =>
		{
			GameStateManager game = Manager<GameStateManager>.Instance;
			return new DailyChallengeModel(game.TransformManager, game.GetGameStateProxy(TeamType.User), game.tuning.dailychallenge);
		});
		Register<IStoreOfferModel>(() => new StoreOfferModel());
	}

	public static void Register<T>(Func<T> factory) where T : class
	{
		_factories[typeof(T)] = factory;
	}

	/// <summary>
	/// An implementation of T; null when none is registered.
	/// </summary>
	public static T GetInterface<T>() where T : class
	{
		Func<object> factory;
		return _factories.TryGetValue(typeof(T), out factory) ? (T)factory() : null;
	}
}
