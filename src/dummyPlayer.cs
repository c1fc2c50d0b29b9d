using UnityEngine;

// The copy of an eaten food that flies into the player who ate it.
public class dummyPlayer : MonoBehaviour
{
    public bool isMoveToPlayer;
    public GameObject targetPlayer;
    public float speed;

    void Update()
    {
        if(isMoveToPlayer)
        {
            transform.position=Vector3.Lerp(transform.position,targetPlayer.transform.position,Time.deltaTime*speed);
        }
    }

    public void deActive()
    {
        isMoveToPlayer=false;
        gameObject.SetActive(false);
    }
}
