using UnityEngine;

public class loopRotate : MonoBehaviour
{
    public float speed;

    void Update()
    {
        transform.Rotate(0,0,speed*Time.deltaTime);
    }
}
