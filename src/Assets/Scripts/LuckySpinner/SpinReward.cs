using System;
using UnityEngine;

[System.Serializable]
public class SpinReward 
{
    public SpinRewardType rewardType;
    public int quantity;
    public PowerUpType powerupType;
}

public enum SpinRewardType
{
    Coins,
    Stars,
    Brick,
    Ball,
    Power,
    PowerUp,
    NextLevel,
}

public enum PowerUpType
{
    Magnet,
    Laser,
    Fireball
}
