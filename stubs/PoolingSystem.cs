// Stand-in for the Advanced Pooling System asset (served by no registry): DestroyAPS hands an object
// back to its pool, which keeps it inactive until the game takes it out again.
using UnityEngine;

public static class PoolingSystemExtensions
{
    public static void DestroyAPS(this GameObject obj) => obj.SetActive(false);
}
