/*
 * Hands out increasing sorting orders spaced by the gap, so a gap of 2 gives 0, 2, 4.
 */
using UnityEngine;

public class SpriteOrderingGenerator {
	public int currentLayerOrder = 0;
	public int orderGap = 2;

	public SpriteOrderingGenerator(int _orderGap) {
		orderGap = _orderGap;
	}

	public int RequestNewOrder() {
		int retVal = currentLayerOrder;
		currentLayerOrder += orderGap;
		return retVal;
	}
}
