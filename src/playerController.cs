/*
 * Drives one player cell in an eat-and-grow game, both offline and over a Photon network. Mass is
 * the core state: setScaleValue turns it into a uniform scale, setSpeedValue turns that scale into
 * a speed, and FixedUpdate uses the speed to move the first entry of GameManager.mee.myPlayerList
 * from the virtual joystick. The other split pieces follow that first piece. Trigger and collision
 * callbacks route food, coins, boosters, enemies and the player's own pieces into mass changes.
 * Offline, those changes apply directly; online, only the master client decides the outcome and
 * broadcasts it through the [PunRPC] methods. OnPhotonSerializeView streams position, scale, name
 * and mass to remote copies, which interpolate toward what they receive.
 */
using System.Collections.Generic;
using UnityEngine;

public class playerController : Photon.MonoBehaviour, IPunObservable
{
    #region PublicVariables
    public int mass;
    public float speedValue;

    /// <summary>
    /// Divisor for joystick movement, kept as 100 / speedValue, so a higher speedValue gives a
    /// smaller divisor and faster motion.
    /// </summary>
    public float finalSpeed;
    /// <summary>
    /// Uniform scale derived from mass by setScaleValue and capped at
    /// GameManager.mee.maxScaleValue; setSpeedValue also reads it to slow larger cells.
    /// </summary>
    public float defalutScaleValue;
    public float minScale;
    public float maxSpeed;
    public float minSpeed;

    public  bool isControllable;
    public  bool readyToCollide;
    /// <summary>
    /// Reassigned in every Awake, so with several pieces alive it points at whichever controller
    /// woke last.
    /// </summary>
    public  static playerController mee;
    /// <summary>
    /// Copied from the PhotonView viewID in Awake and streamed to remote copies; the merge code
    /// compares it so that only the lower-ID piece of a pair absorbs the other.
    /// </summary>
    public  int playerID;
    /// <summary>
    /// Position that a not-yet-ready piece glides toward in FixedUpdate while more than one piece
    /// exists.
    /// </summary>
    public Vector3 splitTargetPos;
    /// <summary>
    /// Counts contacts toward GameManager.mee.splitCombineCount before two of the player's own
    /// pieces merge; any value of 1 or more also stops a piece from drifting toward the first
    /// piece.
    /// </summary>
    public int collisionCount;
    /// <summary>
    /// Spin speed pushed into the loopRotate on child 0; boosters raise it and FixedUpdate lowers
    /// it back one step at a time.
    /// </summary>
    public int speedOfFidget;
    /// <summary>
    /// Becomes true 10 seconds after the last booster via resetFidgetSpeed, which starts the
    /// gradual slow-down in FixedUpdate.
    /// </summary>
    public bool setFidgetToNormalSpeed;
    public GameObject playerNameTxtObj;
    public GameObject playerMassTxtObj;
    public string playerName;
    #endregion

    #region PrivateVariables

    /// <summary>
    /// Latest position received from the owner; remote copies lerp toward it in FixedUpdate.
    /// </summary>
    Vector3 remotePosition;
    Vector3 remoteScale;
    /// <summary>
    /// Sprite index received from the owner; it stays -1 until the first packet arrives, and the
    /// range checks in OnPhotonSerializeView skip the sprite swap while it is out of bounds.
    /// </summary>
    int fidgetIndex=-1;
    /// <summary>
    /// True until the first remote packet arrives, so the first position is snapped instead of
    /// lerped from the spawn point.
    /// </summary>
    bool firstTime=true;
    #endregion

    #region UnityMethods

    void Awake()
    {
        // The speedValue of 5 here is overwritten a few lines below by setSpeedValue once mass and
        // scale are known.
        mee=this;
        setFidgetToNormalSpeed=false;
        speedValue=5f;
        speedOfFidget=GameManager.mee.fidgetInitialSpeed;
        transform.GetChild(0).gameObject.GetComponent<loopRotate>().speed=speedOfFidget;

        PhotonView photonView=gameObject.GetComponent<PhotonView>();
        if(photonView!=null)
        {
            // Only the owning client's copy is controllable; remote copies are moved by
            // interpolation instead.
            isControllable=photonView.isMine;
        }
       
        // The flag is consumed by the first controller that wakes after it is set, so only that
        // piece starts at mass 25 and later pieces start at 0.
        if(GameManager.startWithBigSize)
        {
            GameManager.startWithBigSize=false;
            mass=25;
        }
        else
        {
            mass=0;
        }

        // Order matters: the mass label is shown first, then scale is derived from mass, then
        // speed is derived from scale.
        setPlayerMass();
        setScaleValue();
        setSpeedValue();

        if(speedValue>maxSpeed)
        {
            speedValue=maxSpeed;
        }
        
        // Example: if setSpeedValue leaves speedValue at 5, finalSpeed becomes 20, and a full
        // joystick deflection moves 5/20 = 0.25 units per fixed step.
        finalSpeed=100f/speedValue;
        
        // Stays false until Start schedules setReadyToCollide 0.3 seconds later, so a piece that
        // has just spawned or split can neither eat nor merge right away.
        readyToCollide=false;
        playerID=photonView.viewID;
        Debug.Log("playerController Awake ready to collide="+readyToCollide);

        // The stored name is applied only to the local player; remote copies receive their name
        // through OnPhotonSerializeView.
        if(GameManager.isOfflineMode || gameObject.GetComponent<PhotonView>().isMine || GameManager.isForceOfflineMode)
        {
            playerName = PlayerPrefs.GetString("myName","Fidget");
            playerNameTxtObj.GetComponent<TextMesh>().text=PlayerPrefs.GetString("myName","Fidget");
        }
    }

    void Start()
    {
        Debug.Log("Player controller Start");
        // The 0.3 second delay gives a new piece time to separate before collisions count.
        Invoke("setReadyToCollide",0.3f);
        // Registering in Start and removing in OnDestroy keeps GameManager.mee.playersListLB
        // matched to the live player objects.
        GameManager.mee.playersListLB.Add(this.gameObject);
    }
    
    void OnDestroy()
    {
        GameManager.mee.playersListLB.Remove(this.gameObject);
    }

    public void setPlayerMass()
    {
        playerMassTxtObj.GetComponent<TextMesh>().text=""+mass;
    }

    public void setPlayerName()
    {
        playerNameTxtObj.GetComponent<TextMesh>().text=playerName;
    }
    
    private void OnDrawGizmos()
    {
         Gizmos.color=new Color(1,1,0,0.5f);
         Gizmos.DrawCube(transform.position,new Vector3(10,10,10));
    }

    void setReadyToCollide()
    {
        readyToCollide=true;
        // Clearing the counter here means merge counting starts fresh once the piece becomes
        // collidable.
        collisionCount=0;
    }

    public void setSpeedValue()
    {
        // Speed falls by 3 for each unit of scale, with minSpeed as the floor. Example: maxSpeed
        // 10 and scale 2 give 4; with a minSpeed of 5 the result becomes 5.
        speedValue = maxSpeed-defalutScaleValue*3;
        if(speedValue<minSpeed)
        {
            speedValue=minSpeed;
        }
    }

    #endregion

    #region GameLogic
    private void FixedUpdate()
    {
        // Offline, every piece runs this branch; online, only the owner's copy does, and remote
        // copies take the interpolation path at the end.
        if(isControllable || GameManager.isOfflineMode || GameManager.isForceOfflineMode)
        {
            if(readyToCollide)
            {
                transform.localScale=Vector3.one*defalutScaleValue;
                // Only the first piece in myPlayerList reads the joystick; it moves the parent
                // transform, which carries the pieces parented under it.
                if(gameObject.GetInstanceID()==GameManager.mee.myPlayerList[0].GetInstanceID())
                {


                    // Speed is recomputed every fixed step from the current scale, so a change in
                    // mass changes movement speed right away.
                    setSpeedValue();
                    if(speedValue>maxSpeed)
                    {
                        speedValue=maxSpeed;
                    }  
                    else if(speedValue<minSpeed)
                    {
                        speedValue=minSpeed;
                    } 
                    finalSpeed=100f/speedValue;
                    
                    Vector2 touchPos=new Vector2(Virtualjoystick.mee.Horizontal(),Virtualjoystick.mee.Vertical());
                    transform.parent.Translate(new Vector3(touchPos.x*5/finalSpeed,touchPos.y*5/finalSpeed,0));
                }
                else
                {
                      // Secondary pieces drift slowly toward the first piece, at deltaTime * 0.5
                      // per step, only until their first merge contact.
                      if(collisionCount<1)
                        {
                            transform.position=Vector3.Lerp(transform.position,GameManager.mee.myPlayerList[0].transform.position,Time.deltaTime*0.5f);
                        }
                }
            }
            else
            {
                // Pieces that are not yet collidable glide quickly, at deltaTime * 6 per step,
                // toward splitTargetPos while the player is split.
                transform.localScale=Vector3.one*defalutScaleValue;
                if(GameManager.mee.myPlayerList.Count>1)
                {
                    transform.position=Vector3.Lerp(transform.position,splitTargetPos,Time.deltaTime*6);
                }

            }

            // After the booster timer fires, spin drops by 1 per fixed step down to
            // fidgetInitialSpeed. Example: after a +300 booster it takes 300 fixed steps, which is
            // 6 seconds at 50 steps per second.
            if(setFidgetToNormalSpeed)
            {
                        if(speedOfFidget>GameManager.mee.fidgetInitialSpeed)
                        {
                            speedOfFidget--;
                            transform.GetChild(0).gameObject.GetComponent<loopRotate>().speed=speedOfFidget;
                        }
            }
        }
        else
        {
            // Remote copies hold still until the first packet has snapped them into place.
            if(!firstTime)
            transform.position=Vector3.Lerp(transform.position,remotePosition,Time.deltaTime*5);
        }
    }
	
	public void  setScaleValue()
    {
        // Growth gets slower in bands: each unit of mass adds scaleIncrementValue, divided by 1,
        // 3, 5, 7 or 9 above mass 0, 50, 100, 200 and 300. Each band starts from the full total of
        // the bands below it.
        if(mass>=300)
        {
             defalutScaleValue = minScale+(GameManager.mee.scaleIncrementValue*50)
                                        +((GameManager.mee.scaleIncrementValue*50)/3f)
                                        +((GameManager.mee.scaleIncrementValue*100)/5f)
                                        +((GameManager.mee.scaleIncrementValue*100)/7f)
                                        +((mass-300)*GameManager.mee.scaleIncrementValue)/9f;
        }
        else if(mass>=200)
        {
             defalutScaleValue = minScale+(GameManager.mee.scaleIncrementValue*50)
                                        +((GameManager.mee.scaleIncrementValue*50)/3f)
                                        +((GameManager.mee.scaleIncrementValue*100)/5f)
                                        +((mass-200)*GameManager.mee.scaleIncrementValue)/7f;
        }
        else if(mass>=100)
        {
             // Example with s = scaleIncrementValue and mass 120: minScale + 50s + 50s/3 + 20s/5,
             // which is about minScale + 70.67s.
             defalutScaleValue = minScale+(GameManager.mee.scaleIncrementValue*50)
                            +((GameManager.mee.scaleIncrementValue*50)/3f)
                            +((mass-100)*GameManager.mee.scaleIncrementValue)/5f;
        }
        else if(mass>=50)
        {
             defalutScaleValue = minScale+(GameManager.mee.scaleIncrementValue*50)
                            +((mass-50)*GameManager.mee.scaleIncrementValue)/3f;
        }
        else
        {
             defalutScaleValue = minScale+(mass*GameManager.mee.scaleIncrementValue);
        }
        
        // The cap applies after the band formula, so beyond some mass the scale, and with it the
        // speed, stops changing.
        if(defalutScaleValue>GameManager.mee.maxScaleValue)
        {
            defalutScaleValue=GameManager.mee.maxScaleValue;
        }
    }

    public void destroyThisPlayer()
    {
        // With other pieces still alive, this piece is removed and destroyed. When it is the last
        // piece, the result page is shown instead and the object is not destroyed; an empty list
        // does nothing.
        if(GameManager.mee.myPlayerList.Count>1)
        {
            GameManager.mee.myPlayerList.Remove(this.gameObject);
            Destroy(this.gameObject);
        }
        else if(GameManager.mee.myPlayerList.Count == 1)
        {
            GameManager.mee.showResultPage(this.gameObject);
        }
    }

    /// <summary>
    /// Booster tags add 300, 400 or 500 to the spin speed. Online, only the master client applies
    /// the boost and then broadcasts the new total through BoosterPickup.
    /// </summary>
    void collectSpeedBooster(GameObject obj)
    {
         if(GameManager.isOfflineMode || GameManager.isForceOfflineMode)
        {
            Debug.Log("----- collectSpeedBooster="+obj.tag);
            if(obj.tag=="SpeedBooster1")
            {
                speedOfFidget+=300;
            }
            else if(obj.tag=="SpeedBooster2")
            {
                speedOfFidget+=400;
            }
            else if(obj.tag=="SpeedBooster3")
            {
                speedOfFidget+=500;
            }
            transform.GetChild(0).gameObject.GetComponent<loopRotate>().speed=speedOfFidget;
            // Restarting the 10 second timer means consecutive boosters extend the boost rather
            // than ending it early.
            CancelInvoke("resetFidgetSpeed");
            setFidgetToNormalSpeed=false;
            Invoke("resetFidgetSpeed",10f);

            obj.SetActive(false);
            obj.GetComponent<SpeedBooster>().pickedUp();
        }
        else if(!GameManager.isOfflineMode)
        {
            // Every client hides the booster on contact, but only the master client changes the
            // spin speed and calls pickedUp.
            obj.SetActive(false);
            if(PhotonNetwork.isMasterClient)
            {
                if(obj.tag=="SpeedBooster1")
                {
                    speedOfFidget+=300;
                }
                else if(obj.tag=="SpeedBooster2")
                {
                    speedOfFidget+=400;
                }
                else if(obj.tag=="SpeedBooster3")
                {
                    speedOfFidget+=500;
                }
                photonView.RPC("BoosterPickup",PhotonTargets.AllViaServer,gameObject.GetComponent<PhotonView>().viewID,speedOfFidget);
                
                obj.GetComponent<SpeedBooster>().pickedUp();
            }
        }
    }

    /// <summary>
    /// Each coin is worth 25. Offline it is credited at once; online the master client sends
    /// CoinPickup, and only the owner's copy credits the coins.
    /// </summary>
    void collectCoin(GameObject obj)
    {
        if(GameManager.isOfflineMode || GameManager.isForceOfflineMode)
        {
            obj.SetActive(false);
            StoreManager.AddCoins(25);
            GameManager.mee.coinsCollectedCount+=25;
            GameManager.mee.myCoinsTxt.text=""+StoreManager.GetCoins();
            obj.GetComponent<coinController>().pickedUp();
        }
        else if(!GameManager.isOfflineMode)
        {
            obj.SetActive(false);
            if(PhotonNetwork.isMasterClient)
            {
                photonView.RPC("CoinPickup",PhotonTargets.AllViaServer,gameObject.GetComponent<PhotonView>().viewID);
                obj.GetComponent<coinController>().pickedUp();
            }
        }
    }

    /// <summary>
    /// Both food tags count as 1 unit of mass; boosters and coins go to their own handlers.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D coll)
    {
        if(coll.gameObject.tag=="food")
        {
            changeScaleNSpeed(1,coll.gameObject);
        }
        else if(coll.gameObject.tag=="foodType2")
        {
            changeScaleNSpeed(1,coll.gameObject);
        }
        else if(coll.gameObject.tag=="SpeedBooster1" || coll.gameObject.tag=="SpeedBooster2" || coll.gameObject.tag=="SpeedBooster3")
        {
            collectSpeedBooster(coll.gameObject);
        }
         else if(coll.gameObject.tag=="coin")
        {
            collectCoin(coll.gameObject);
        }
    }

    /// <summary>
    /// Repeats the pickups each physics step while overlapping; food that is already moving toward
    /// a player is skipped so it is not counted twice.
    /// </summary>
    private void OnTriggerStay2D(Collider2D coll)
    {
        if(coll.gameObject.tag=="food" && !coll.gameObject.GetComponent<foodPickUp>().isMoveToPlayer)
        {
            changeScaleNSpeed(1,coll.gameObject);
        }
        else if(coll.gameObject.tag=="foodType2")
        {
            changeScaleNSpeed(1,coll.gameObject);
        }
        else if(coll.gameObject.tag=="SpeedBooster1" || coll.gameObject.tag=="SpeedBooster2" || coll.gameObject.tag=="SpeedBooster3")
        {
            collectSpeedBooster(coll.gameObject);
        }
         else if(coll.gameObject.tag=="coin")
        {
            collectCoin(coll.gameObject);
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        #region Enemy
        // Enemies and other players are fed to changeScaleNSpeed with 5 as the mass step; contact
        // with one of the player's own pieces instead advances the merge counter.
        if(coll.gameObject.tag == "Enemy" || coll.gameObject.tag == "Player")
        {
            if(!GameManager.isOfflineMode)
            {
                if(coll.gameObject.tag == "Player")
                {
                    // Two collidable players with different IDs are treated as an eat fight.
                    if(readyToCollide && coll.gameObject.GetComponent<playerController>().readyToCollide 
                    && coll.gameObject.GetComponent<playerController>().playerID!=playerID
                    )
                {

                   changeScaleNSpeed(5,coll.gameObject);
                }
                else if(collisionCount<GameManager.mee.splitCombineCount && PhotonNetwork.isMasterClient 
                && gameObject.GetComponent<PhotonView>().viewID < coll.gameObject.GetComponent<PhotonView>().viewID
                    && readyToCollide && coll.gameObject.GetComponent<playerController>().readyToCollide)
                {
                    collisionCount++;
                    if(collisionCount==GameManager.mee.splitCombineCount)
                    {
                        mass+=coll.gameObject.GetComponent<playerController>().mass;
                        Debug.LogError("same player collision enter increment mass");
                        setScaleValue();
                        photonView.RPC("SamePlayerHit",PhotonTargets.AllViaServer,gameObject.GetComponent<PhotonView>().viewID,
                        coll.gameObject.GetComponent<PhotonView>().viewID,mass,defalutScaleValue
                        ); 
                    }
                    else
                    {
                        photonView.RPC("setCollisionCount",PhotonTargets.AllViaServer,gameObject.GetComponent<PhotonView>().viewID,collisionCount);
                    }
                    
                }
                else if(collisionCount<1 && !PhotonNetwork.isMasterClient
                    && readyToCollide && coll.gameObject.GetComponent<playerController>().readyToCollide
                )
                {
                    if(gameObject.GetComponent<PhotonView>().isMine || coll.gameObject.GetComponent<PhotonView>().isMine)
                    {
                        collisionCount++;
                    }
                }

                }
                else
                {
                     changeScaleNSpeed(5,coll.gameObject);
                }
            }
           
            else if(GameManager.isOfflineMode || GameManager.isForceOfflineMode)
            {
                if(coll.gameObject.tag == "Player")
                {
                    // Offline, the piece with the lower playerID absorbs the other after
                    // splitCombineCount contacts. Example: with a count of 3, the third contact
                    // adds the other piece's mass and destroys it.
                    if(collisionCount<GameManager.mee.splitCombineCount 
                    && playerID < coll.gameObject.GetComponent<playerController>().playerID
                )
                {
                    collisionCount++;
                    if(collisionCount==GameManager.mee.splitCombineCount)
                    {
                            mass+=coll.gameObject.GetComponent<playerController>().mass;
                            GameManager.myPlayerMass=mass;
                            setPlayerMass();
                            Debug.LogError("same player collision enter increment mass");
                            setScaleValue();
                            GameManager.mee.myPlayerList.Remove(coll.gameObject);
                            Destroy(coll.gameObject);
                            // Resetting the counter lets this piece merge again with any remaining
                            // pieces.
                            collisionCount = 0;
                            if(GameManager.mee.myPlayerList.Count==0)
                            {
                                GameManager.mee.showResultPage(null);
                            }
                    }
                }
                }
                else
                {
                    changeScaleNSpeed(5,coll.gameObject);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Continuous contact counts once per physics step, so touching pieces reach splitCombineCount
    /// much faster here than through repeated separate contacts.
    /// </summary>
    void OnCollisionStay2D(Collision2D coll)
    {
       
        if(coll.gameObject.tag == "Player")
        {
            if(!GameManager.isOfflineMode)
            {
                if(coll.gameObject.GetComponent<playerController>().playerID == playerID 
                && collisionCount<GameManager.mee.splitCombineCount
                && PhotonNetwork.isMasterClient 
                && gameObject.GetComponent<PhotonView>().viewID < coll.gameObject.GetComponent<PhotonView>().viewID
                && readyToCollide && coll.gameObject.GetComponent<playerController>().readyToCollide
                )
                {
                    collisionCount++;
                    if(collisionCount==GameManager.mee.splitCombineCount)
                    {
                            mass+=coll.gameObject.GetComponent<playerController>().mass;
                            setScaleValue();
                            photonView.RPC("SamePlayerHit",PhotonTargets.AllViaServer,gameObject.GetComponent<PhotonView>().viewID,
                            coll.gameObject.GetComponent<PhotonView>().viewID,mass,defalutScaleValue
                            );
                            // The absorbed piece is hidden on the master client right away, before
                            // SamePlayerHit destroys it on every client.
                            coll.gameObject.SetActive(false);
                        
                    }
                    else
                    {
                        photonView.RPC("setCollisionCount",PhotonTargets.AllViaServer,gameObject.GetComponent<PhotonView>().viewID,collisionCount);
                    }          
                }
            }
            else
            {
                if(collisionCount<GameManager.mee.splitCombineCount && playerID<coll.gameObject.GetComponent<playerController>().playerID)
                {
                    collisionCount++;
                    if(collisionCount==GameManager.mee.splitCombineCount)
                    {
                            Debug.Log("masses="+mass+"::::"+coll.gameObject.GetComponent<playerController>().mass);
                            mass+=coll.gameObject.GetComponent<playerController>().mass;
                            GameManager.myPlayerMass=mass;
                            setPlayerMass();
                            Debug.LogError("same player collision enter increment mass");
                            setScaleValue();
                            GameManager.mee.myPlayerList.Remove(coll.gameObject);
                            Destroy(coll.gameObject);
                            if(GameManager.mee.myPlayerList.Count==0)
                            {
                                GameManager.mee.showResultPage(null);
                            }
                            collisionCount=0;
                    }
                }
            }
        }      
    }

    /// <summary>
    /// Online, every client plays the sound on its own player and hides the food locally, but only
    /// the master client changes mass and broadcasts the result. Offline, the work is passed to
    /// setPlayerValues.
    /// </summary>
    public void changeScaleNSpeed(int massValue,GameObject obj)
    {
        if(!GameManager.isOfflineMode)
        {
            if(gameObject.GetComponent<PhotonView>().isMine)
            {
                AudioClipManager.Instance.Play(4);
            }
            if(massValue==1 && obj.tag=="food" && !obj.GetComponent<foodPickUp>().isMoveToPlayer)
            {
                obj.SetActive(false);
                // A dummy sprite plays the eating animation in place of the hidden food object.
                setFoodPickup(obj,obj.GetComponent<SpriteRenderer>().sprite);
                if(PhotonNetwork.isMasterClient)
                {
                    mass+=massValue;
                    setScaleValue();
                    transform.localScale=Vector3.one*defalutScaleValue;
                    photonView.RPC("PunPickup",PhotonTargets.AllViaServer,gameObject.GetComponent<PhotonView>().viewID,
                    obj.GetComponent<PhotonView>().viewID,mass,defalutScaleValue);
                    // The food's own pickedUp is run through its PhotonView lookup on the master
                    // client after the broadcast.
                    PhotonView.Find(obj.GetComponent<PhotonView>().viewID).gameObject.GetComponent<foodPickUp>().pickedUp();
                    if(gameObject.GetComponent<PhotonView>().isMine)
                    {
                        GameManager.myPlayerMass = mass;
                        GameManager.mee.setCamearaSize();
                    }
                }
            }
            else if(massValue==5 && PhotonNetwork.isMasterClient)
            {
                    // The larger mass wins and gains 5. When the masses are equal, neither branch
                    // runs and both objects stay as they are.
                    if(obj.tag == "Enemy")
                    {
                        obj.GetComponent<enemyController>().removeNearObj();
                        if(obj.GetComponent<enemyController>().mass<mass)
                        {
                            obj.SetActive(false);
                        }
                        else if(obj.GetComponent<enemyController>().mass>mass)
                        {
                            gameObject.SetActive(false);
                        }
                        if(obj.GetComponent<enemyController>().mass<mass)
                        {
                            mass+=massValue;
                            setScaleValue();
                            photonView.RPC("EnemyHit",PhotonTargets.AllViaServer,gameObject.GetComponent<PhotonView>().viewID,
                            obj.GetComponent<PhotonView>().viewID,mass,defalutScaleValue);
                            // The master client resets the beaten enemy, and the EnemyHit RPC
                            // applies the winner's new mass and scale on every client.
                            PhotonView.Find(obj.GetComponent<PhotonView>().viewID).gameObject.GetComponent<enemyController>().resetEnemy();
                            Debug.Log("destroy Enemy tagged player");
                        }
                        else if(obj.GetComponent<enemyController>().mass>mass)
                        {
                            obj.GetComponent<enemyController>().mass+=massValue;
                            obj.GetComponent<enemyController>().setScaleValue();
                            photonView.RPC("EnemyHit",PhotonTargets.AllViaServer,obj.GetComponent<PhotonView>().viewID,
                            gameObject.GetComponent<PhotonView>().viewID,obj.GetComponent<enemyController>().mass,obj.GetComponent<enemyController>().defalutScaleValue);
                            Debug.Log("destroy this player");
                            
                        }

                        
                    }
                    else // player
                    {
                        // Against another player, only a win for this side is handled here; the
                        // other player's own collision callback covers the reverse case.
                        if(obj.GetComponent<playerController>().mass<mass)
                        {
                            obj.SetActive(false);
                        }
                            if(obj.GetComponent<playerController>().mass<mass)
                            {
                                mass+=massValue;
                                setScaleValue();
                                photonView.RPC("EnemyHit",PhotonTargets.AllViaServer,gameObject.GetComponent<PhotonView>().viewID,
                                obj.GetComponent<PhotonView>().viewID,mass,defalutScaleValue);
                                Debug.Log("destroy other player");
                            }
                       
                    }
                // Only the owner's view updates the shared mass value and the camera size.
                if(gameObject.GetComponent<PhotonView>().isMine)
                {
                    GameManager.myPlayerMass = mass;
                    GameManager.mee.setCamearaSize();
                }
            }
        }

        //Logic for single mode
        else if(GameManager.isOfflineMode || GameManager.isForceOfflineMode)
        {
            setPlayerValues(massValue,obj);
        }
    }

    /// <summary>
    /// Reuses GameManager.mee.dummyPlayers as a ring buffer. Example: with 10 entries and the index
    /// at 9, the increment makes it 10, which wraps to 0, so the oldest dummy is recycled.
    /// </summary>
    void setFoodPickup(GameObject obj,Sprite spriteImg)
    {
        GameManager.mee.dummyPlayerIndex++;
        if(GameManager.mee.dummyPlayerIndex>(GameManager.mee.dummyPlayers.Length-1))
        {
            GameManager.mee.dummyPlayerIndex=0;
        }
        GameManager.mee.dummyPlayers[GameManager.mee.dummyPlayerIndex].SetActive(true);
        GameManager.mee.dummyPlayers[GameManager.mee.dummyPlayerIndex].transform.localPosition=obj.transform.localPosition;
        GameManager.mee.dummyPlayers[GameManager.mee.dummyPlayerIndex].GetComponent<SpriteRenderer>().sprite=spriteImg;
        GameManager.mee.dummyPlayers[GameManager.mee.dummyPlayerIndex].GetComponent<dummyPlayer>().isMoveToPlayer=true;
        GameManager.mee.dummyPlayers[GameManager.mee.dummyPlayerIndex].GetComponent<dummyPlayer>().targetPlayer=this.gameObject;
        // The dummy flies toward this player and deactivates itself after 0.2 seconds.
        GameManager.mee.dummyPlayers[GameManager.mee.dummyPlayerIndex].GetComponent<dummyPlayer>().Invoke("deActive",0.2f);
    }
    
    /// <summary>
    /// Offline handling of a mass change: it updates mass, the label, the camera and the scale,
    /// then shows or hides the split button and recomputes the speed.
    /// </summary>
    public void setPlayerValues(int massValue,GameObject obj)
    {
        AudioClipManager.Instance.Play(4);
        if(massValue==1 && obj.tag=="food" && !obj.GetComponent<foodPickUp>().isMoveToPlayer)
        {
            obj.SetActive(false);
            setFoodPickup(obj,obj.GetComponent<SpriteRenderer>().sprite);
            mass+=massValue;
            GameManager.myPlayerMass=mass;
            setPlayerMass();
            GameManager.mee.setCamearaSize();
            setScaleValue();
            transform.localScale=Vector3.one*defalutScaleValue;
            
            obj.GetComponent<foodPickUp>().pickedUp();
        }
        else if(massValue==1 && obj.tag=="foodType2")
        {
            obj.SetActive(false);
            setFoodPickup(obj,obj.GetComponent<SpriteRenderer>().sprite);
             mass+=massValue;
            GameManager.myPlayerMass=mass;
            setPlayerMass();
            GameManager.mee.setCamearaSize();
            setScaleValue();
            transform.localScale=Vector3.one*defalutScaleValue;
            // foodType2 objects are handed to DestroyAPS, whereas regular food is deactivated and
            // then has its own pickedUp called.
            obj.DestroyAPS();
        }
        else if(massValue==5)
        {
             if(obj.tag == "Enemy")
            {
                obj.GetComponent<enemyController>().removeNearObj();
                if(obj.GetComponent<enemyController>().mass<mass)
                {
                    mass+=massValue;
                    setPlayerMass();
                    GameManager.myPlayerMass=mass;
                    GameManager.mee.setCamearaSize();
                    GameManager.mee.enemiesKilledCount++;
                    setScaleValue();
                    // A beaten enemy leaves food at its position and fades out; enemiesKilledCount
                    // counts only these offline wins.
                    GameManager.mee.generateFoodForDie(obj);
                    obj.GetComponent<enemyController>().fadeOutEnemy();
                }
                else if(obj.GetComponent<enemyController>().mass>mass)
                {
                    obj.GetComponent<enemyController>().mass+=massValue;
                    obj.GetComponent<enemyController>().setPlayerMass();
                    obj.GetComponent<enemyController>().setScaleValue();
                    GameManager.mee.generateFoodForDie(gameObject);
                    
                    // When this piece loses, it is removed if others remain; if it is the last
                    // piece, the game ends through showResultPage.
                    if(GameManager.mee.myPlayerList.Count>1)
                    {
                         Destroy(gameObject);
                         GameManager.mee.myPlayerList.Remove(this.gameObject);
                    }
                    else if(GameManager.mee.myPlayerList.Count == 1)
                    {
                        GameManager.mee.showResultPage(this.gameObject);
                    }
                }
            }
            else //Player
            {
                if(obj.GetComponent<playerController>().mass<mass)
                {
                     obj.SetActive(false);
                }
                else if(obj.GetComponent<playerController>().mass>mass)
                {
                     gameObject.SetActive(false);
                }
                    if(obj.GetComponent<playerController>().mass<mass)
                    {
                        obj.GetComponent<playerController>().mass+=massValue;
                        obj.GetComponent<playerController>().setPlayerMass();
                        setScaleValue();
                        
                    }
                    else if(obj.GetComponent<playerController>().mass>mass)
                    {
                        obj.GetComponent<playerController>().mass+=massValue;
                        obj.GetComponent<playerController>().setScaleValue();
                    }
            } 
            // These run after any enemy or player fight, whatever the outcome, so the camera
            // follows the current mass.
            GameManager.myPlayerMass = mass;
            GameManager.mee.setCamearaSize();
        }
        transform.localScale=Vector3.one*defalutScaleValue;
        // The split button appears only when the player is a single piece whose scale has reached
        // splitScaleValue.
        if(defalutScaleValue>=GameManager.mee.splitScaleValue && GameManager.mee.myPlayerList.Count==1)
        {
            GameManager.mee.splitBtn.SetActive(true);
        }
        else
        {
            GameManager.mee.splitBtn.SetActive(false);
        }
        setSpeedValue();
        if(speedValue>maxSpeed)
        {
            speedValue=maxSpeed;
        }  
        else if(speedValue<minSpeed)
        {
             speedValue=minSpeed;
        }
        // finalSpeed is recomputed last so that it reflects the speed just clamped.
        finalSpeed=100f/speedValue;
    }
    /// <summary>
    /// Applies a scale already set by an RPC and recomputes speed from it; the split button is
    /// touched only on the owner's client.
    /// </summary>
    public void setPlayerValueMultiPlayer()
    {
        transform.localScale=Vector3.one*defalutScaleValue;
        if(gameObject.GetComponent<PhotonView>().isMine)
        {
            if(defalutScaleValue>=GameManager.mee.splitScaleValue && GameManager.mee.myPlayerList.Count==1)
            {
                GameManager.mee.splitBtn.SetActive(true);
            }
            else
            {
                GameManager.mee.splitBtn.SetActive(false);
            }
        }
        setSpeedValue();
        if(speedValue>maxSpeed)
        {
            speedValue=maxSpeed;
        }  
        else if(speedValue<minSpeed)
        {
             speedValue=minSpeed;
        }
        finalSpeed=100f/speedValue;
    }

    [PunRPC]
    public void CoinPickup(int playerViewID)
    {
        // The RPC arrives on this object on every client, but coins are credited only where the
        // viewID matches and the view is owned, so the coin is counted once.
        if(playerViewID== gameObject.GetComponent<PhotonView>().viewID && gameObject.GetComponent<PhotonView>().isMine)
        {
            StoreManager.AddCoins(25);
            GameManager.mee.coinsCollectedCount+=25;
            GameManager.mee.myCoinsTxt.text=""+StoreManager.GetCoins();
        }
    }

    void resetFidgetSpeed()
    {
        setFidgetToNormalSpeed=true;
    }

    [PunRPC]
    public void BoosterPickup(int playerViewID,int speedValue)
    {
        // Every client sets the broadcast spin speed on the player, but only the owner restarts
        // the 10 second reset timer.
        PhotonView playerView = PhotonView.Find(playerViewID);
        
        playerView.gameObject.GetComponent<playerController>().speedOfFidget=speedValue;

        playerView.transform.GetChild(0).gameObject.GetComponent<loopRotate>().speed=speedValue;
        
        if(playerViewID== gameObject.GetComponent<PhotonView>().viewID && gameObject.GetComponent<PhotonView>().isMine)
        {
            CancelInvoke("resetFidgetSpeed");
            setFidgetToNormalSpeed=false;
            Invoke("resetFidgetSpeed",10f);
        }
    }

    [PunRPC]
    public void PunPickup(int playerViewID,int foodViewID,int massValue,float playerSclaleValue)
    {
        // Uses the mass and scale computed by the master client instead of recomputing them, so
        // every client shows the same values.
        PhotonView playerView = PhotonView.Find(playerViewID);
        playerView.gameObject.GetComponent<playerController>().mass=massValue;
        playerView.gameObject.GetComponent<playerController>().defalutScaleValue=playerSclaleValue;
        playerView.gameObject.GetComponent<playerController>().setPlayerValueMultiPlayer();
        playerView.gameObject.GetComponent<playerController>().setPlayerMass();
        
        
    }

    [PunRPC]
    public void EnemyHit(int winnerViewID,int looserViewID,int massValue,float playerSclaleValue)
    {
        Debug.LogError("playerController EnemyHit viewID="+winnerViewID+":::looserViewID="+looserViewID);
        
        PhotonView winnerView = PhotonView.Find(winnerViewID);
        PhotonView looserView = PhotonView.Find(looserViewID);
        Debug.Log("winnerViewGameobject="+winnerView.gameObject);
        Debug.Log("looserViewGameObject="+looserView.gameObject);
        
        // The winner may be a player or an enemy; the tag picks which component receives the
        // master client's mass and scale.
        if(winnerView.gameObject.tag=="Player")
        {
            winnerView.gameObject.GetComponent<playerController>().mass=massValue;
            winnerView.gameObject.GetComponent<playerController>().defalutScaleValue=playerSclaleValue;
            winnerView.gameObject.GetComponent<playerController>().setPlayerValueMultiPlayer();
            winnerView.gameObject.GetComponent<playerController>().setPlayerMass();

            // The kill counter rises only on the winning player's owning client, and only when the
            // loser was an enemy.
            if(winnerViewID==gameObject.GetComponent<PhotonView>().viewID && gameObject.GetComponent<PhotonView>().isMine && looserView.gameObject.tag == "Enemy")
            {
                GameManager.mee.enemiesKilledCount++;
            }
        }
        else // enemy
        {
            winnerView.gameObject.GetComponent<enemyController>().mass=massValue;
            winnerView.gameObject.GetComponent<enemyController>().defalutScaleValue=playerSclaleValue;
            winnerView.gameObject.GetComponent<enemyController>().setPlayerValueMultiPlayer();
            winnerView.gameObject.GetComponent<enemyController>().setPlayerMass();
        }

        if(looserView.gameObject.tag=="Player")
        {
               Debug.Log("destory this player type");
               Debug.Log("thisView ID="+gameObject.GetComponent<PhotonView>().viewID+":::isMine="+gameObject.GetComponent<PhotonView>().isMine);
               // Only the client whose own view lost runs destroyThisPlayer, so the result page or
               // split cleanup happens there; other clients just hide the object.
               if(looserViewID==GameManager.myViewID)
               {
                   looserView.gameObject.GetComponent<playerController>().destroyThisPlayer();
               }
               else
               {
                    looserView.gameObject.SetActive(false);
               }
        }
        else // enemy
        {
             Debug.Log("destory enemy player type");
              looserView.gameObject.GetComponent<enemyController>().setFirstTime();
        }
    }

    [PunRPC]
    public void setCollisionCount(int playerViewID,int collisionCountValue)
    {
        // Copies the master client's merge count to the named piece so that every client agrees on
        // when merging is close.
        PhotonView playerView = PhotonView.Find(playerViewID);
        playerView.gameObject.GetComponent<playerController>().collisionCount=collisionCountValue;
        
    }
    
    [PunRPC]
    public void SamePlayerHit(int winnerViewID,int looserViewID,int massValue,float playerSclaleValue)
    {
        Debug.LogError("playerController SamePlayerHit viewID="+winnerViewID+":::foodViewID="+looserViewID+":::thisViewID="+gameObject.GetComponent<PhotonView>().viewID);
        
        PhotonView winnerView = PhotonView.Find(winnerViewID);
        PhotonView looserView = PhotonView.Find(looserViewID);
        Debug.Log("winnerViewGameobject="+winnerView.gameObject);
        // The absorbed piece may already be gone, so the RPC returns before touching it.
        if(looserView==null)
        {
            Debug.LogWarning("looserView is null");
            return;
        }
        // Resets the counter on the component that received the RPC, and the winner's counter is
        // cleared separately below.
        collisionCount = 0;
        Debug.Log("looserViewGameObject="+looserView.gameObject);
        
        if(winnerView.gameObject.tag=="Player")
        {
            winnerView.gameObject.GetComponent<playerController>().mass=massValue;
            winnerView.gameObject.GetComponent<playerController>().defalutScaleValue=playerSclaleValue;
            winnerView.gameObject.GetComponent<playerController>().setPlayerValueMultiPlayer();
            winnerView.gameObject.GetComponent<playerController>().collisionCount=0;
            winnerView.gameObject.GetComponent<playerController>().setPlayerMass();
        }

        if(looserView.gameObject.tag=="Player")
        {
                Debug.Log("destory this player type looserViewID="+looserViewID+":::gameobjectID="+gameObject.GetComponent<PhotonView>().viewID);        
                // Only the owner also removes the absorbed piece from myPlayerList; other clients
                // just destroy their copy.
                if(gameObject.GetComponent<PhotonView>().isMine)
                {
                    Destroy(looserView.gameObject);
                    GameManager.mee.myPlayerList.Remove(looserView.gameObject);
                }
                else
                {
                    Destroy(looserView.gameObject);
                }
               
            }
    }

   public  void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)

	{
		// The eight values must be read back in the same order and with the same types as they are
		// written, or the casts on the receiving side will fail.
		if (stream.isWriting)
		{
			stream.SendNext(transform.position);
            stream.SendNext(transform.localScale);
            stream.SendNext(GameManager.selectedFidgetIndex);
            stream.SendNext(readyToCollide);
            stream.SendNext(playerID);
            stream.SendNext(speedOfFidget);
            stream.SendNext(playerName);
            stream.SendNext(mass);
		}
		else
		{
			remotePosition= (Vector3)stream.ReceiveNext();
            remoteScale= (Vector3)stream.ReceiveNext();
            fidgetIndex = (int)stream.ReceiveNext();
            readyToCollide = (bool)stream.ReceiveNext();
            playerID = (int)stream.ReceiveNext();
            speedOfFidget = (int)stream.ReceiveNext();
            playerName = (string)stream.ReceiveNext();
            mass = (int)stream.ReceiveNext();
            // The received mass is shown on the label, and setScaleValue recomputes
            // defalutScaleValue from it; the visible scale is then taken from remoteScale instead.
            setPlayerMass();
            setScaleValue();
            transform.GetChild(0).gameObject.GetComponent<loopRotate>().speed=speedOfFidget;
            transform.localScale=remoteScale;
            // Skin sprites and the name label are set once, on the first packet, and each sprite
            // array is range-checked separately against the received index.
            if(firstTime)
            {
                Debug.LogError("serializeView objName="+gameObject.name+"::firstTime="+firstTime+"::playerName="+playerName);
                
                transform.position=remotePosition;
                firstTime=false;
                if(fidgetIndex>=0 && fidgetIndex<GameManager.mee.fidgetImgs.Length)
                {
                    transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite=GameManager.mee.fidgetImgs[fidgetIndex];
                }
                if(fidgetIndex>=0 && fidgetIndex<GameManager.mee.fidgetHeadImgs.Length)
                {
                    transform.GetChild(1).gameObject.GetComponent<SpriteRenderer>().sprite=GameManager.mee.fidgetHeadImgs[fidgetIndex];
                }
                setPlayerName();
            }
		}
	}

    #endregion
    
}
