using UnityEngine;

// A food, coin or booster: once picked up (and hidden) it comes back after respawnTime.
public class pickUpItem : MonoBehaviour
{
    public float respawnTime;

    public void pickedUp()
    {
        Invoke("respawn",respawnTime);
    }

    void respawn()
    {
        gameObject.SetActive(true);
    }
}
