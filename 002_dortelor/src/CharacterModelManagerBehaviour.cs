using System;
using System.Collections.Generic;
using UnityEngine;
using SportsData;

/// <summary>
/// Loads, lends and takes back the player models. A model is made from the prefab of the player's
/// template (Resources "Characters/&lt;templateId&gt;"), else from the prefab of its skeleton
/// ("Characters/Skeleton&lt;n&gt;"), and is named by the template. Released models wait, inactive,
/// under the manager and are lent again for the same template. A template with neither prefab
/// gives no model and raises MissingCharacterModelError.
/// </summary>
public class CharacterModelManagerBehaviour : MonoBehaviour
{
	public class LoadData
	{
		public string templateId;
		public CharacterModel model;
	}

	public static CharacterModelManagerBehaviour Instance { get; private set; }

	/// <summary>
	/// The texture of the user's team (kit colours) that player cards are drawn with.
	/// </summary>
	public Texture2D PlayerTeamTexture;

	Dictionary<string, List<CharacterModel>> mFreeModels = new Dictionary<string, List<CharacterModel>>();

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public Texture2D GetPlayerTeamTexture()
	{
		return PlayerTeamTexture;
	}

	/// <summary>
	/// Material of a player's card look: its rank and evolution state.
	/// </summary>
	public static string GetPlayerMaterialId(PlayerData player)
	{
		return player.rank.ToString() + "_" + player.evolutionState.ToString();
	}

	/// <summary>
	/// cb gets a LoadData, with a null model when the template has no model.
	/// </summary>
	public void Load(string templateId, int skeleton, Action<object> cb)
	{
		LoadData data = new LoadData();
		data.templateId = templateId;

		List<CharacterModel> free;
		if (mFreeModels.TryGetValue(templateId, out free) && free.Count > 0)
		{
			data.model = free[free.Count - 1];
			free.RemoveAt(free.Count - 1);
		}
		else
		{
			GameObject prefab = Resources.Load<GameObject>("Characters/" + templateId);
			if (prefab == null)
			{
				prefab = Resources.Load<GameObject>("Characters/Skeleton" + skeleton);
			}

			if (prefab != null)
			{
				GameObject go = (GameObject)Instantiate(prefab);
				go.name = templateId;
				data.model = go.GetComponent<CharacterModel>();
				if (data.model == null)
				{
					data.model = go.AddComponent<CharacterModel>();
				}
				data.model.cacheName = templateId;
			}
			else
			{
				Debug.LogError("No character model for " + templateId);
				EventManager.Raise(new MissingCharacterModelError());
			}
		}

		if (data.model != null)
		{
			data.model.gameObject.SetActive(true);
		}
		if (cb != null)
		{
			cb(data);
		}
	}

	/// <summary>
	/// Takes the model back: it goes inactive under the manager until lent again.
	/// </summary>
	public void Release(CharacterModel model)
	{
		if (model == null)
		{
			return;
		}
		model.gameObject.SetActive(false);
		model.transform.SetParent(transform, false);
		model.name = model.cacheName;

		List<CharacterModel> free;
		if (!mFreeModels.TryGetValue(model.cacheName, out free))
		{
			free = new List<CharacterModel>();
			mFreeModels[model.cacheName] = free;
		}
		if (!free.Contains(model))
		{
			free.Add(model);
		}
	}
}
