/*
 * Displays one card rank as a row with its localized name, a count and a total value equal to the
 * per-card value times the count, plus a sell button. Setup must run first: it stores the rank and
 * value, resets the count to zero and starts the button disabled. Count changes go through
 * SetCount or IncrementValue, and each redraws the row. A sell click disables the button and
 * passes the handler an action that turns it back on.
 */
using System;
using SportsData;
using UnityEngine;
using UnityEngine.UI;

    public class CardRankSummaryItem : MonoBehaviour {
        [SerializeField]
                private TMPro.TextMeshProUGUI _RankName;
        [SerializeField]
                private TMPro.TextMeshProUGUI _ValueText;
        [SerializeField]
                private TMPro.TextMeshProUGUI _CountText;
        [SerializeField]
                private Button _SellButton;

        /// <summary>
        /// The handler receives the rank and an action that re-enables the sell button. While this
        /// is null, clicks are ignored.
        /// </summary>
        public Action<ItemRank, Action> _OnSellClick;

        private int _Count;
        private ItemRank _Rank;
        private int _CardValue;

        public void Setup(ItemRank rank, int cardValue) {
            this._Rank = rank;
            this._Count = 0;
            this._CardValue = cardValue;

            this._SellButton.interactable = false;

            RefreshDisplay();
        }

        public ItemRank GetRank() {
            return this._Rank;
        }

        public int GetCount() {
            return this._Count;
        }

        public void SetCount(int value) {
            this._Count = value;
            RefreshDisplay();
        }

        /// <summary>
        /// The count is not clamped, so a negative increment can take it below zero. Adding 2 to a
        /// count of 3 gives 5.
        /// </summary>
        public void IncrementValue(int valueInc) {
            this._Count += valueInc;
            RefreshDisplay();
        }

        private void RefreshDisplay() {
            this._RankName.text = _Rank.ToLocString();
            this._CountText.text = this._Count.ToString();
            // With a card value of 50 and a count of 3, this shows "150".
            this._ValueText.text = (this._CardValue * this._Count).ToString();

            // This only ever disables the button. Enabling it is left to SetSellInteractable.
            if (this._Count <= 0)
                this._SellButton.interactable = false;
        }

        public void OnSellButtonClick() {
            if (this._OnSellClick != null) {
                // The button is disabled before the handler runs, so repeated clicks do not fire
                // while it works. It turns back on only if the handler calls the given action.
                this._SellButton.interactable = false;
                this._OnSellClick(this._Rank, () => SetSellInteractable(true));
            }
        }

        public void SetSellInteractable(bool value) {
            this._SellButton.interactable = value;
        }

    }
