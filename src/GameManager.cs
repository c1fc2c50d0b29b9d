using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    #region PublicVariables
    public static GameManager mee;
    public static bool startWithBigSize;
    public static bool isOfflineMode;
    public static bool isForceOfflineMode;
    public static int myPlayerMass;
    public static int myViewID;
    public static int selectedFidgetIndex;

    public int fidgetInitialSpeed;
    public float scaleIncrementValue;
    public float maxScaleValue;
    public float splitScaleValue;
    public int splitCombineCount;
    public float splitDistance;
    public float cameraStartSize;
    public float cameraSizePerMass;
    public int foodsForDieCount;

    public GameObject playerPrefab;
    public Transform playersParent;
    public Camera mainCamera;
    public GameObject splitBtn;
    public GameObject resultPage;
    public Text myCoinsTxt;
    public Text resultMassTxt;
    public Text resultKillsTxt;
    public Text resultCoinsTxt;
    public Sprite[] fidgetImgs;
    public Sprite[] fidgetHeadImgs;
    public GameObject[] dummyPlayers;
    public int dummyPlayerIndex;
    public GameObject[] foodsForDie;
    public int foodsForDieIndex;

    public List<GameObject> playersListLB=new List<GameObject>();
    public List<GameObject> myPlayerList=new List<GameObject>();
    public int coinsCollectedCount;
    public int enemiesKilledCount;
    #endregion

    #region UnityMethods
    void Awake()
    {
        mee=this;
    }

    void Start()
    {
        GameObject player=spawnPlayer();
        myViewID=player.GetComponent<PhotonView>().viewID;
        myPlayerMass=player.GetComponent<playerController>().mass;
        setCamearaSize();
        myCoinsTxt.text=""+StoreManager.GetCoins();
    }
    #endregion

    #region GameLogic
    GameObject spawnPlayer()
    {
        GameObject player=Instantiate(playerPrefab,playersParent);
        player.GetComponent<PhotonView>().viewID=PhotonNetwork.AllocateViewID();
        player.SetActive(true);
        player.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite=fidgetImgs[selectedFidgetIndex];
        player.transform.GetChild(1).gameObject.GetComponent<SpriteRenderer>().sprite=fidgetHeadImgs[selectedFidgetIndex];
        myPlayerList.Add(player);
        return player;
    }

    public void setCamearaSize()
    {
        mainCamera.orthographicSize=cameraStartSize+myPlayerMass*cameraSizePerMass;
    }

    public void showResultPage(GameObject player)
    {
        if(player!=null)
        {
            player.SetActive(false);
        }
        resultMassTxt.text=""+myPlayerMass;
        resultKillsTxt.text=""+enemiesKilledCount;
        resultCoinsTxt.text=""+coinsCollectedCount;
        resultPage.SetActive(true);
    }

    public void generateFoodForDie(GameObject obj)
    {
        for(int i=0;i<foodsForDieCount;i++)
        {
            foodsForDieIndex++;
            if(foodsForDieIndex>(foodsForDie.Length-1))
            {
                foodsForDieIndex=0;
            }
            foodsForDie[foodsForDieIndex].transform.position=obj.transform.position+new Vector3(Random.Range(-1f,1f),Random.Range(-1f,1f),0);
            foodsForDie[foodsForDieIndex].SetActive(true);
        }
    }

    // The split button: half the mass flies off as a new piece, which merges back through playerController.
    public void splitPlayer()
    {
        playerController mainPiece=myPlayerList[0].GetComponent<playerController>();
        playerController newPiece=spawnPlayer().GetComponent<playerController>();
        newPiece.transform.position=mainPiece.transform.position;
        newPiece.splitTargetPos=mainPiece.transform.position+new Vector3(splitDistance,0,0);
        if(!isOfflineMode)
        {
            newPiece.playerID=mainPiece.playerID;
        }
        newPiece.mass=mainPiece.mass-mainPiece.mass/2;
        mainPiece.mass=mainPiece.mass/2;
        mainPiece.setPlayerMass();
        mainPiece.setScaleValue();
        newPiece.setPlayerMass();
        newPiece.setScaleValue();
        splitBtn.SetActive(false);
    }
    #endregion
}
