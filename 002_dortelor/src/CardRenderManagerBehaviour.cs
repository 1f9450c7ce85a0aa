using System;
using System.Collections.Generic;
using UnityEngine;
using dortelor.tech;
using SportsData;

/// <summary>
/// Keeps the card pictures made from player models. A picture is keyed by the player template,
/// its card material and texture size (RenderTextureUniqueKey); the model is posed in front of the
/// render camera and drawn into a texture of that size from the TextureManager. Pictures are
/// counted out and back in by name; the last release hands the texture back to the TextureManager.
/// </summary>
public class CardRenderManagerBehaviour : MonoBehaviour
{
	public class RenderTextureUniqueKey
	{
		public string ItemName;
		public string MaterialId;
		/// <summary>
		/// A picture with a look of its own (legendary cards).
		/// </summary>
		public bool Custom;

		TextureManager.TextureSize mSize;

		public RenderTextureUniqueKey(TextureManager.TextureSize size)
		{
			mSize = size;
		}

		public TextureManager.TextureSize Size
		{
			get { return mSize; }
		}

		/// <summary>
		/// File name of the picture, made of the key's parts without checking they are set.
		/// </summary>
		public string GetTextureFileNameNoValidate()
		{
			return ItemName + "_" + MaterialId + "_" + mSize.ToString() + (Custom ? "_Custom" : string.Empty);
		}
	}

	public class RenderTextureLoadData
	{
		public string name;
		public Texture tex;
	}

	class Picture
	{
		public Texture tex;
		public int users;
	}

	public static CardRenderManagerBehaviour instance;

	/// <summary>
	/// Camera that draws the posed model, and where the model stands in front of it.
	/// </summary>
	public Camera RenderCamera;
	public Transform ModelSpot;

	/// <summary>
	/// The SD sizes of the pictures (Mini, Small, Large) the texture manager is made with.
	/// </summary>
	public TextureManager.TextureDim[] PictureSizesSD;

	Dictionary<string, Picture> mPictures = new Dictionary<string, Picture>();

	void Awake()
	{
		instance = this;
		if (!TextureManager.ValidInstance)
		{
			TextureManager.Create(new TextureManager.InitParams(PictureSizesSD));
		}
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Makes the card picture of the player from the player's model; cb gets a
	/// RenderTextureLoadData with the picture. An existing picture of the same key is handed out
	/// again without drawing.
	/// </summary>
	public void RenderPlayerTexture(RenderTextureUniqueKey key, PlayerData player, CharacterModel model, Action<object> cb)
	{
		string fileName = key.GetTextureFileNameNoValidate();
		Picture picture;
		if (!mPictures.TryGetValue(fileName, out picture))
		{
			picture = new Picture();
			picture.tex = TextureManager.Instance.GetTexture<Texture2D>(key.Size);
			mPictures[fileName] = picture;
			Draw(model);
		}
		picture.users++;

		RenderTextureLoadData data = new RenderTextureLoadData();
		data.name = fileName;
		data.tex = picture.tex;
		if (cb != null)
		{
			cb(data);
		}
	}

	public void ReleaseTexture(string fileName)
	{
		Picture picture;
		if (!mPictures.TryGetValue(fileName, out picture))
		{
			return;
		}
		picture.users--;
		if (picture.users <= 0)
		{
			mPictures.Remove(fileName);
			TextureManager.Instance.ReleaseTexture(picture.tex);
		}
	}

	/// <summary>
	/// Poses the model on the spot for the camera's frame; the model goes back where it was.
	/// </summary>
	void Draw(CharacterModel model)
	{
		if (RenderCamera == null || ModelSpot == null)
		{
			return;
		}
		Transform previousParent = model.transform.parent;
		model.transform.SetParent(ModelSpot, false);
		RenderCamera.Render();
		model.transform.SetParent(previousParent, false);
	}
}
