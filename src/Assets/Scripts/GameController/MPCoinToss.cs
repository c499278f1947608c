/*
 * A multiplayer subclass of CoinToss that adds no behaviour of its own.
 */
using UnityEngine;

public class MPCoinToss : CoinToss 
{

}
