/*
 * Describes one spinner outcome as a reward category, an amount, and a power-up kind.
 */
using System;
using UnityEngine;

/// <summary>
/// Serializable lets Unity save these fields and edit them in the Inspector.
/// </summary>
[System.Serializable]
public class SpinReward 
{
    public SpinRewardType rewardType;
    public int quantity;
    public PowerUpType powerupType;
}

public enum SpinRewardType
{
    Coin,
    Powerup,
    Jackpot,
    None,
}

public enum PowerUpType
{
    None,
    Remover,
    Doubler,
    Undo
}
