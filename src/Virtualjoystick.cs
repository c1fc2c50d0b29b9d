using UnityEngine;
using UnityEngine.EventSystems;

public class Virtualjoystick : MonoBehaviour, IDragHandler, IPointerUpHandler
{
    public static Virtualjoystick mee;
    public float radius;
    Vector2 inputVector;

    void Awake()
    {
        mee=this;
    }

    public void OnDrag(PointerEventData eventData)
    {
        inputVector=(eventData.position-(Vector2)transform.position)/radius;
        if(inputVector.magnitude>1)
        {
            inputVector=inputVector.normalized;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        inputVector=Vector2.zero;
    }

    public float Horizontal()
    {
        return inputVector.x;
    }

    public float Vertical()
    {
        return inputVector.y;
    }
}
