// Unity's part that the scene and the prefabs hold (Unity would load them): the objects, their
// children, components and inspector values, with blank placeholder sprites; and the drags and contacts
// that Unity's input and physics would report. The example and the tests share it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Scene
{
    public GameManager gameManager;
    public Virtualjoystick joystick;
    public AudioSource audioSource;
    public GameObject[] foods=new GameObject[5];
    public GameObject[] coins=new GameObject[2];
    public GameObject[] boosters=new GameObject[3];
    public enemyController smallBot;
    public enemyController bigBot;
    readonly List<GameObject> activeRoots=new List<GameObject>();

    public GameObject player => gameManager.myPlayerList[0];
    public playerController piece(int index) => gameManager.myPlayerList[index].GetComponent<playerController>();

    // Loads the scene on a fresh install; the first Host.Step() then starts the round.
    public Scene(bool online)
    {
        Host.Clear();
        PlayerPrefs.DeleteAll();
        GameManager.isOfflineMode=!online;
        GameManager.isForceOfflineMode=false;
        GameManager.startWithBigSize=false;
        GameManager.selectedFidgetIndex=1;
        GameManager.myPlayerMass=0;

        gameManager=add("GameManager","Untagged",null,0,0).AddComponent<GameManager>();
        gameManager.fidgetInitialSpeed=200;
        gameManager.scaleIncrementValue=0.02f;
        gameManager.maxScaleValue=5;
        gameManager.splitScaleValue=1.15f;
        gameManager.splitCombineCount=3;
        gameManager.splitDistance=3;
        gameManager.cameraStartSize=5;
        gameManager.cameraSizePerMass=0.1f;
        gameManager.foodsForDieCount=3;
        gameManager.fidgetImgs=new[]{new Sprite{name="fidget0"},new Sprite{name="fidget1"}};
        gameManager.fidgetHeadImgs=new[]{new Sprite{name="head0"},new Sprite{name="head1"}};
        gameManager.playersParent=add("Players","Untagged",null,0,0).transform;
        gameManager.mainCamera=add("Main Camera","MainCamera",null,0,0).AddComponent<Camera>();
        gameManager.myCoinsTxt=add("CoinsTxt","Untagged",null,0,0).AddComponent<Text>();
        gameManager.splitBtn=add("SplitBtn","Untagged",null,0,0,false);
        gameManager.resultPage=add("ResultPage","Untagged",null,0,0,false);
        gameManager.resultMassTxt=add("MassTxt","Untagged",gameManager.resultPage.transform,0,0).AddComponent<Text>();
        gameManager.resultKillsTxt=add("KillsTxt","Untagged",gameManager.resultPage.transform,0,0).AddComponent<Text>();
        gameManager.resultCoinsTxt=add("CoinsTxt","Untagged",gameManager.resultPage.transform,0,0).AddComponent<Text>();

        GameObject prefab=add("Player","Player",null,0,0,false);
        prefab.AddComponent<PhotonView>();
        prefab.AddComponent<Collider2D>();
        playerController controller=prefab.AddComponent<playerController>();
        controller.minScale=1;
        controller.maxSpeed=10;
        controller.minSpeed=2;
        GameObject fidget=add("Fidget","Untagged",prefab.transform,0,0);
        fidget.AddComponent<SpriteRenderer>();
        fidget.AddComponent<loopRotate>();
        add("Head","Untagged",prefab.transform,0,0).AddComponent<SpriteRenderer>();
        controller.playerNameTxtObj=label("Name",prefab.transform);
        controller.playerMassTxtObj=label("Mass",prefab.transform);
        gameManager.playerPrefab=prefab;

        joystick=add("Joystick","Untagged",null,0,0).AddComponent<Virtualjoystick>();
        joystick.radius=50;
        GameObject audio=add("Audio","Untagged",null,0,0);
        audioSource=audio.AddComponent<AudioSource>();
        audio.AddComponent<AudioClipManager>().clips=new[]{new AudioClip(),new AudioClip(),new AudioClip(),new AudioClip(),new AudioClip{name="eat"}};

        gameManager.dummyPlayers=new GameObject[3];
        for(int i=0;i<gameManager.dummyPlayers.Length;i++)
        {
            gameManager.dummyPlayers[i]=add("Dummy"+i,"Untagged",null,0,0,false);
            gameManager.dummyPlayers[i].AddComponent<SpriteRenderer>();
            gameManager.dummyPlayers[i].AddComponent<dummyPlayer>().speed=20;
        }
        gameManager.foodsForDie=new GameObject[4];
        for(int i=0;i<gameManager.foodsForDie.Length;i++)
        {
            gameManager.foodsForDie[i]=item("FoodType2_"+i,"foodType2",0,0,false);
        }
        for(int i=0;i<foods.Length;i++)
        {
            foods[i]=item("Food"+i,"food",2+i,0);
            foods[i].AddComponent<foodPickUp>().respawnTime=5;
        }
        for(int i=0;i<coins.Length;i++)
        {
            coins[i]=item("Coin"+i,"coin",0,2+i);
            coins[i].AddComponent<coinController>().respawnTime=5;
        }
        for(int i=0;i<boosters.Length;i++)
        {
            boosters[i]=item("Booster"+(i+1),"SpeedBooster"+(i+1),0,-2-i);
            boosters[i].AddComponent<SpeedBooster>().respawnTime=15;
        }
        smallBot=bot("SmallBot",3,-10,0);
        bigBot=bot("BigBot",40,10,10);

        foreach(GameObject root in activeRoots)
        {
            root.SetActive(true);
        }
    }

    GameObject add(string name,string tag,Transform parent,float x,float y,bool active=true)
    {
        GameObject obj=new GameObject(name){tag=tag};
        obj.transform.SetParent(parent);
        obj.transform.localPosition=new Vector3(x,y,0);
        if(parent==null)
        {
            obj.SetActive(false);
            if(active)
            {
                activeRoots.Add(obj);
            }
        }
        return obj;
    }

    GameObject label(string name,Transform parent)
    {
        GameObject obj=add(name,"Untagged",parent,0,1);
        obj.AddComponent<TextMesh>();
        return obj;
    }

    GameObject item(string name,string tag,float x,float y,bool active=true)
    {
        GameObject obj=add(name,tag,null,x,y,active);
        obj.AddComponent<SpriteRenderer>().sprite=new Sprite{name=name};
        obj.AddComponent<Collider2D>();
        obj.AddComponent<PhotonView>().viewID=PhotonNetwork.AllocateViewID();
        return obj;
    }

    enemyController bot(string name,int mass,float x,float y)
    {
        GameObject obj=item(name,"Enemy",x,y);
        enemyController enemy=obj.AddComponent<enemyController>();
        enemy.mass=mass;
        enemy.minScale=1;
        enemy.speed=0.5f;
        enemy.fadeTime=1;
        enemy.arenaSize=20;
        enemy.playerMassTxtObj=label("Mass",obj.transform);
        return enemy;
    }

    // The EventSystem's calls while the joystick is dragged x, y from its centre, and on release.
    public void drag(float x,float y)
    {
        joystick.OnDrag(new PointerEventData{position=new Vector2(x,y)});
    }

    public void release()
    {
        joystick.OnPointerUp(new PointerEventData());
    }

    // What Unity's physics reports when two colliders meet: the message goes to both objects.
    public static void touch(GameObject a,GameObject b,string message="OnTriggerEnter2D")
    {
        bool trigger=message.StartsWith("OnTrigger");
        a.SendMessage(message,trigger?b.GetComponent<Collider2D>():new Collision2D(b));
        b.SendMessage(message,trigger?a.GetComponent<Collider2D>():new Collision2D(a));
    }

    // What PUN makes on another client: a copy of this player that it does not own.
    public playerController otherClientsCopy()
    {
        GameObject copy=Object.Instantiate(gameManager.playerPrefab,null);
        copy.GetComponent<PhotonView>().viewID=GameManager.myViewID;
        copy.GetComponent<PhotonView>().isMine=false;
        copy.SetActive(true);
        return copy.GetComponent<playerController>();
    }

    // What PUN does between two clients: the owner's view writes a stream, another client's view reads it.
    public static void sync(IPunObservable owner,IPunObservable other)
    {
        PhotonStream stream=new PhotonStream(true,null);
        owner.OnPhotonSerializeView(stream,new PhotonMessageInfo());
        other.OnPhotonSerializeView(new PhotonStream(false,stream.ToArray()),new PhotonMessageInfo());
    }
}
