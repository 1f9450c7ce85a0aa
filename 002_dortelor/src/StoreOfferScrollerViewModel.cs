/*
 * Scroller view model whose items are store offers.
 */
using UnityEngine;

using ClientInterfaces;

public class StoreOfferScrollerViewModel : ScrollerViewModel<IStoreOffer> { }
