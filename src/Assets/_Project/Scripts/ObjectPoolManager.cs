/*
 * Holds the scene's tile and effect object pools in one singleton, so other code reaches them
 * through Singleton<ObjectPoolManager>.Instance.
 */
using UnityEngine;
using EZObjectPools;

public class ObjectPoolManager : Singleton<ObjectPoolManager>
{
    public EZObjectPool emptyTilePool;
    public EZObjectPool unicornEffectPool;
    public EZObjectPool heartEffectPool;
    public EZObjectPool explodeEffectPool;
    public EZObjectPool painterEffectPool;
    public EZObjectPool coinEffectPool;

}
