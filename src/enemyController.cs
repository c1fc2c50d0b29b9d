using UnityEngine;

public class enemyController : Photon.MonoBehaviour, IPunObservable
{
    #region PublicVariables
    public int mass;
    public float defalutScaleValue;
    public float minScale;
    public float speed;
    public float fadeTime;
    public float arenaSize;
    public GameObject playerMassTxtObj;
    public GameObject nearObj;
    #endregion

    #region PrivateVariables
    int startMass;
    bool isFading;
    bool firstTime=true;
    Vector3 remotePosition;
    #endregion

    #region UnityMethods
    void Awake()
    {
        startMass=mass;
        setPlayerMass();
        setScaleValue();
    }

    void FixedUpdate()
    {
        transform.localScale=Vector3.one*defalutScaleValue;
        if(isFading)
        {
            SpriteRenderer spriteRenderer=GetComponent<SpriteRenderer>();
            Color color=spriteRenderer.color;
            color.a-=Time.deltaTime/fadeTime;
            spriteRenderer.color=color;
            if(color.a<=0)
            {
                resetEnemy();
            }
        }
        else if(GameManager.isOfflineMode || GameManager.isForceOfflineMode || photonView.isMine)
        {
            if(nearObj==null || !nearObj.activeSelf)
            {
                findNearObj();
            }
            if(nearObj!=null)
            {
                transform.position=Vector3.Lerp(transform.position,nearObj.transform.position,Time.deltaTime*speed);
            }
        }
        else if(!firstTime)
        {
            transform.position=Vector3.Lerp(transform.position,remotePosition,Time.deltaTime*5);
        }
    }
    #endregion

    #region GameLogic
    void findNearObj()
    {
        float nearDistance=float.MaxValue;
        foreach(GameObject food in GameObject.FindGameObjectsWithTag("food"))
        {
            float distance=Vector3.Distance(transform.position,food.transform.position);
            if(distance<nearDistance)
            {
                nearDistance=distance;
                nearObj=food;
            }
        }
    }

    public void removeNearObj()
    {
        nearObj=null;
    }

    public void setPlayerMass()
    {
        playerMassTxtObj.GetComponent<TextMesh>().text=""+mass;
    }

    // The player's rule: the mass steps 0-50-100-200-300 add less scale each, 1/1, 1/3, 1/5, 1/7 and 1/9.
    public void setScaleValue()
    {
        int[] massSteps={0,50,100,200,300,int.MaxValue};
        defalutScaleValue=minScale;
        for(int i=0;mass>massSteps[i];i++)
        {
            defalutScaleValue+=(Mathf.Min(mass,massSteps[i+1])-massSteps[i])*GameManager.mee.scaleIncrementValue/(2*i+1);
        }
        if(defalutScaleValue>GameManager.mee.maxScaleValue)
        {
            defalutScaleValue=GameManager.mee.maxScaleValue;
        }
    }

    public void setPlayerValueMultiPlayer()
    {
        transform.localScale=Vector3.one*defalutScaleValue;
    }

    public void fadeOutEnemy()
    {
        isFading=true;
    }

    public void resetEnemy()
    {
        isFading=false;
        GetComponent<SpriteRenderer>().color=new Color(1,1,1,1);
        mass=startMass;
        setPlayerMass();
        setScaleValue();
        nearObj=null;
        transform.position=new Vector3(Random.Range(-arenaSize,arenaSize),Random.Range(-arenaSize,arenaSize),0);
        gameObject.SetActive(true);
    }

    public void setFirstTime()
    {
        firstTime=true;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if(stream.isWriting)
        {
            stream.SendNext(transform.position);
        }
        else
        {
            remotePosition=(Vector3)stream.ReceiveNext();
            if(firstTime)
            {
                transform.position=remotePosition;
                firstTime=false;
            }
        }
    }
    #endregion
}
