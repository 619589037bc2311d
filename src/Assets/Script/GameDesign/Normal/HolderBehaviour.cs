/*
 * Holds one tile slot on the board. ResetPosition flies a tile back to the slot's tileHolder
 * point, and GenerateTile swaps the current tile for a fresh pooled empty tile.
 */
using DG.Tweening;
using UnityEngine;

public class HolderBehaviour : MonoBehaviour
{
    public TileBehaviour tile;

    public RectTransform tileHolder;
    public HolderType holderType;

    public void ResetPosition(TileBehaviour otherTile = null, System.Action<TileBehaviour> callback = null, System.Action<TileBehaviour> tilePreProcess = null)
    {
        // With no tile passed, the holder's own tile is returned.
        if (otherTile == null)
            otherTile = tile;
        otherTile.isMoving = true;
        // Runs before the distance is measured, so changes it makes to the tile's position count
        // toward the flight time.
        if (tilePreProcess != null)
            tilePreProcess(otherTile);
        var distance = Vector2.Distance(otherTile.transform.position, tileHolder.position);
        // Flight time grows with distance: 10 world units gives 0.5 s.
        var time = distance / 20;
        otherTile.transform.SetParent(Singleton<GameController>.Instance.currentGameManager.tileMovingHolder);
        otherTile.transform.DOMove(tileHolder.position, time).OnComplete(() =>
        {
            if (callback != null)
            {
                // The callback runs before isMoving is cleared, so it still sees the tile as
                // moving.
                callback(otherTile);
            }
            otherTile.isMoving = false;
        });
        // Set at once rather than on arrival; this method sets only the tile's link to its holder,
        // not this holder's tile field.
        otherTile.holder = this;
    }

    public void GenerateTile()
    {
        if (tile != null)
        {
            // The old tile is disabled before the new one is taken from the pool.
            tile.Disable();
            tile = null;
        }
        GameObject go;
        Singleton<ObjectPoolManager>.Instance.emptyTilePool.TryGetNextObject(Vector3.zero, Quaternion.identity, out go);
        // If the pool gives nothing, tile stays null.
        if (go != null)
        {
            go.transform.SetParent(Singleton<GameController>.Instance.currentGameManager.tileMovingHolder);
            // Starts at zero scale for the appear animation.
            go.transform.localScale = Vector3.zero;
            tile = go.GetComponent<TileBehaviour>();
            tile.rectTile.position = tileHolder.position;
            tile.holder = this;
            tile.PlayerAppearAnimation();
        }
    }
}
