/*
 * Provides the shared base for card views that show one inventory item of type T. It stores the
 * item and passes each update, refresh, disable and reset on to abstract hooks that subclasses
 * implement. Untyped calls coming through the proxy base are cast to T before they reach the typed
 * overloads. Label and gradient colors are looked up in the game state's tuning tables by the
 * stored item's type and the given rank, so an item must be set before those helpers run. Scaling,
 * selection glow and event blocking are handled here, and each then calls an optional virtual
 * hook.
 */
using System.Collections.Generic;
using TMPro;
using SportsData;
using UnityEngine;
using UnityEngine.UI;

namespace dalnevex.soccer
{
    public abstract class BaseCardView<T> : BaseCardViewProxy where T : InventoryItemData
    {
        /// <summary>
        /// Set by UpdateView and MinimalUpdate and null until one of them runs; while it is null
        /// the getters return defaults and IsDummyCard reports true.
        /// </summary>
        private T itemData;

        /// <summary>
        /// Shown in place of the main texture while none is available; its UV rect is computed once
        /// in OnAwake.
        /// </summary>
        [SerializeField] private Sprite loadingSprite;
        [SerializeField] private UnityEngine.UI.Image CardGlowImage;

        /// <summary>
        /// Normalized sub-rectangle of loadingSprite within its texture; it stays zero-sized if no
        /// loading sprite is assigned.
        /// </summary>
        private Rect loadingSpriteUVRect = new Rect();
        /// <summary>
        /// Filled in OnAwake and reused by BlockEvents, so the children are not searched on each
        /// call.
        /// </summary>
        private CustomImage[] _customImageCache;
        /// <summary>
        /// Reused by CreateColor for every conversion, so no ColorData is allocated per call; each
        /// call overwrites it.
        /// </summary>
        private ColorData _cachedColorData = new ColorData();

        protected BaseCardView() { }

        protected abstract void OnUpdateView(T data, CardTypes.CardInitParams initParams);

        protected abstract void OnMinimalUpdate(T data);

        protected abstract void OnForceRefresh();

        protected abstract void OnDisableView();

        protected abstract void OnReset();

        /// <summary>
        /// Uniform scale factors applied by SetSize and GetCardScale; a size missing from this
        /// table makes the lookup throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<CardTypes.CardSize, float> _cardSizeScales = new Dictionary<CardTypes.CardSize, float>()
        {
            { CardTypes.CardSize.Small, 0.35f },
            { CardTypes.CardSize.Medium, 0.75f},
            { CardTypes.CardSize.Large, 1f},
            { CardTypes.CardSize.Mini, 0.2f},
            { CardTypes.CardSize.Upgrade, 0.6f},
        };

        protected  void OnAwake()
        {
            // Must run before BlockEvents can reach the child images.
            _customImageCache = GetComponentsInChildren<CustomImage>();

            // Starts each card deselected, with the glow image hidden.
            SetSelected(false);
            if (loadingSprite != null)
            {
                // Divides pixel coordinates by the texture size to get 0 to 1 UVs; for example, a
                // 128-pixel-wide sprite at x 256 in a 1024-wide texture gives x 0.25 and width
                // 0.125.
                loadingSpriteUVRect.Set(loadingSprite.textureRect.x / loadingSprite.texture.width, loadingSprite.textureRect.y / loadingSprite.texture.height,
                    loadingSprite.textureRect.width / loadingSprite.texture.width, loadingSprite.textureRect.height / loadingSprite.texture.height);
            }
        }

        public override InventoryItemType GetCardType()
        {
            // Casts 0 to the enum when no item is stored.
            return itemData != null ? itemData.inventoryItemType : 0;
        }

        public override string GetId()
        {
            return itemData != null ? itemData._id : string.Empty;
        }

        public override InventoryItemData GetItemData()
        {
            return itemData;
        }

        public void UpdateView(T data, CardTypes.CardInitParams initParams)
        {
            // Stores the item before calling the hook, so overrides and helpers such as the
            // gradient setters can read it.
            itemData = data;
            OnUpdateView(itemData, initParams);
        }

        public override void UpdateView(InventoryItemData itemData, CardTypes.CardInitParams initParams)
        {
            // A failed cast yields null; the assert reports it, but execution still continues into
            // the typed overload.
            T data = itemData as T;
            Debug.Assert(data != null, "Invalid item data for card view type.");
            UpdateView(data, initParams);
        }

        public void MinimalUpdate(T data)
        {
            itemData = data;
            OnMinimalUpdate(data);
        }

        public override void MinimalUpdate(InventoryItemData itemData)
        {
            // Unlike UpdateView, a mismatched type is not asserted here and reaches the typed
            // overload as null.
            MinimalUpdate(itemData as T);
        }

        public override void ForceRefresh()
        {
            OnForceRefresh();
        }

        public override void DisableView()
        {
            OnDisableView();
        }

        public override void Reset()
        {
            // Restores selection and event state before the subclass hook, so OnReset sees a
            // deselected, unblocked card.
            SetSelected(false);
            BlockEvents(false);
            OnReset();
        }

        protected bool IsDummyCard()
        {
            string dummy = "DUMMY";

            if (itemData != null)
                return itemData._id == dummy;

            // With no item stored, the card counts as a dummy.
            return true;
        }

        private bool FindIfSmallCard()
        {
            return false;
        }

        /// <summary>
        /// Empty hook; subclasses that draw a main image override this and its siblings to receive
        /// the texture or sprite with its UV rect.
        /// </summary>
        protected virtual void SetMainTexture(Texture tex, ref Rect uvRect)
        {
        }

        protected virtual void DisableMainTexture()
        {
        }

        protected virtual void SetMainSprite(Sprite s, ref Rect uvRect)
        {
        }

        public void AttemptSetLoadingSprite()
        {
            if (loadingSprite != null)
            {
                // Passes the UV rect cached in OnAwake.
                SetMainSprite(loadingSprite, ref loadingSpriteUVRect);
            }
            else
            {
                DisableMainTexture();
            }
        }

        public void UpdateMainTexture(Texture tex, ref Rect uvRect)
        {
            bool validTexture = tex != null;

            if (validTexture)
            {
                SetMainTexture(tex, ref uvRect);
            }
            else
            {
                // A null texture falls back to the loading sprite, or hides the main image if
                // there is none.
                AttemptSetLoadingSprite();
            }
        }

        protected void SetLabel(TextMeshProUGUI label, string text)
        {
            if (label != null)
                label.text = text;
        }

        protected void SetLabelColor(TextMeshProUGUI label, List<byte> color)
        {
            if (label != null)
            {
                label.color = CreateColor32(color);
            }
        }

        protected Color32 CreateColor32(List<byte> color)
        {
            // Color converts implicitly to Color32, so the float components are rescaled to bytes.
            return CreateColor(color);
        }

        protected Color CreateColor(List<byte> color)
        {
            // The byte list is parsed into the shared ColorData and then converted; the returned
            // color is a value, so later calls do not change it.
            _cachedColorData.setFromArray(color);
            return ImageCombiner.ToUnityColor(_cachedColorData);
        }

        protected void SetBGImageGradients(GradientImageVertexEffect[] bgImageGradients, ItemRank rank)
        {
            IGameStateManager gameStateManager = GameStateManager.SafeInstance;
            // Reads start and end colors from the tuning entry for the stored item's type and the
            // given rank; itemData must be set and both keys must exist.
            var backgroundStart = CreateColor32(gameStateManager.tuning.clientdisplay.CardsDict[itemData.inventoryItemType].Colors[rank]
                .BackgroundStart);
            var backgroundEnd = CreateColor32(gameStateManager.tuning.clientdisplay.CardsDict[itemData.inventoryItemType].Colors[rank]
                .BackgroundEnd);


            for (int i = 0; i < bgImageGradients.Length; i++)
            {
                // Unity's overloaded bool check skips null or destroyed entries.
                if (bgImageGradients[i])
                {
                    bgImageGradients[i].SetColours(backgroundStart, backgroundEnd);
                }
            }
        }

        protected void SetFGImageGradients(GradientImageVertexEffect[] fgImageGradients, ItemRank rank)
        {
            IGameStateManager gameStateManager = GameStateManager.SafeInstance;
            // Same lookup as the background version, using the foreground start and end colors.
            var foregroundStart = CreateColor32(gameStateManager.tuning.clientdisplay.CardsDict[itemData.inventoryItemType].Colors[rank]
                .ForegroundStart);
            var foregroundEnd = CreateColor32(gameStateManager.tuning.clientdisplay.CardsDict[itemData.inventoryItemType].Colors[rank]
                .ForegroundEnd);

            for (int i = 0; i < fgImageGradients.Length; i++)
            {
                if (fgImageGradients[i])
                {
                    fgImageGradients[i].SetColours(foregroundStart, foregroundEnd);
                }
            }
        }

        protected void SetFGTopImageGradients(GradientImageVertexEffect[] fgTopImageGradients, ItemRank rank)
        {
            IGameStateManager gameStateManager = GameStateManager.SafeInstance;
            // Same lookup again, using the foreground top colors.
            var foregroundStart = CreateColor32(gameStateManager.tuning.clientdisplay.CardsDict[itemData.inventoryItemType].Colors[rank]
                .ForegroundTopStart);
            var foregroundEnd = CreateColor32(gameStateManager.tuning.clientdisplay.CardsDict[itemData.inventoryItemType].Colors[rank]
                .ForegroundTopEnd);

            for (int i = 0; i < fgTopImageGradients.Length; i++)
            {
                if (fgTopImageGradients[i])
                {
                    fgTopImageGradients[i].SetColours(foregroundStart, foregroundEnd);
                }
            }
        }

        protected virtual void OnSetSize(CardTypes.CardSize size)
        {
        }

        public override void SetSize(CardTypes.CardSize size)
        {
            var baseRect = this.RectTransform();
            // For example, Small gives a scale of 0.35 on x and y, with z left at 1.
            float scale = _cardSizeScales[size];
            baseRect.localScale = new Vector3(scale, scale, 1);
            // Position and rotation are cleared so the card sits unrotated at its parent's anchor.
            baseRect.anchoredPosition3D = Vector3.zero;
            baseRect.localRotation = Quaternion.identity;

            OnSetSize(size);
        }

        public static float GetCardScale(CardTypes.CardSize cardSize)
        {
            return _cardSizeScales[cardSize];
        }

        protected virtual void OnBlockEvents(bool val)
        {
        }

        public override void BlockEvents(bool val)
        {
            // Null when OnAwake has not run; only the subclass hook is notified then.
            if (_customImageCache != null)
            {
                foreach (var customImage in _customImageCache)
                {
                    customImage.BlockEvents = val;
                }
            }

            OnBlockEvents(val);
        }

        protected virtual void OnSetSelected(bool val)
        {
        }

        public override void SetSelected(bool val)
        {
            if (CardGlowImage != null)
            {
                CardGlowImage.gameObject.SetActive(val);
                CanvasGroup canvasGroupGlow = CardGlowImage.GetComponent<CanvasGroup>();
                if (canvasGroupGlow)
                {
                    // Alpha is set as well, so a glow that was faded through its canvas group
                    // shows again when the card is selected.
                    canvasGroupGlow.alpha = val ? 1f : 0f;
                }

                // Passing true includes renderers on inactive children, so each one is toggled.
                MeshRenderer[] meshRenderers = CardGlowImage.GetComponentsInChildren<MeshRenderer>(true);
                foreach (var meshRenderer in meshRenderers)
                {
                    meshRenderer.enabled =  val;
                }
            }

            OnSetSelected(val);
        }

    }
}
