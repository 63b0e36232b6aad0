interface IPurchase {
	// item id, start purchase with item id
	void BuyItemStart (string keyString);

	void BuyItemComplete (string itemId);
	void BuyItemError (string errorType);
}
