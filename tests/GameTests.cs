// Each part of a round, played through the example's scene and the host's loop, then the rules it rests on.
// The game's state is static, so the tests run one at a time.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization=true)]

/// <summary>
/// Every test builds a fresh Scene and drives time only through Host.Step, so frame counts in these
/// tests are the clocks. The booster test shows each step is 0.02 s: 499 steps turn the fidget by
/// 1400 × 9.98 degrees.
/// </summary>
public class GameTests
{
    // The round started: the player spawned and, after 0.3 s, ready to collide.
    static Scene start(bool online=false)
    {
        Scene scene=new Scene(online);
        // Sixteen steps are 0.32 s, just past the 0.3 s wait. The spawn test shows one step is not
        // enough and sixteen are.
        Host.Step(16);
        return scene;
    }

    static string text(GameObject obj) => obj.GetComponent<TextMesh>().text;
    /// <summary>
    /// Child 0 of a piece carries the fidget sprite and its loopRotate, so its speed is the piece's
    /// spin rate.
    /// </summary>
    static float spin(playerController piece) => piece.transform.GetChild(0).gameObject.GetComponent<loopRotate>().speed;
    /// <summary>
    /// Masses come back in myPlayerList order, so split tests can compare exact arrays such as
    /// {4,5}.
    /// </summary>
    static int[] masses(Scene scene) => scene.gameManager.myPlayerList.Select(o => o.GetComponent<playerController>().mass).ToArray();
    /// <summary>
    /// Pieces fight through OnCollisionEnter2D, while touch on its own is used for pickups.
    /// </summary>
    static void hit(GameObject a,GameObject b) => Scene.touch(a,b,"OnCollisionEnter2D");

    [Fact]
    public void Spawn_TakesTheSavedNameCoinsAndSkin_AndIsReadyAfterAMoment()
    {
        // The name and coins are saved before the first step, so the spawn at that step reads
        // them.
        Scene scene=new Scene(false);
        PlayerPrefs.SetString("myName","Ann");
        StoreManager.AddCoins(100);
        Host.Step();
        playerController player=scene.piece(0);
        // A fresh piece shows the saved name, mass "0", scale 1, speed 7 and spin 200. Children 2
        // and 3 hold the name and mass texts.
        Assert.Equal(("Ann","0",1f,7f,200f),(text(player.transform.GetChild(2).gameObject),text(player.transform.GetChild(3).gameObject),player.defalutScaleValue,player.speedValue,spin(player)));
        Assert.Equal(("fidget1","100",GameManager.myViewID),(player.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite.name,scene.gameManager.myCoinsTxt.text,player.playerID));
        Assert.False(player.readyToCollide);
        // One step plus fifteen makes the sixteen that start() uses, crossing the 0.3 s delay.
        Host.Step(15);
        Assert.True(player.readyToCollide);
        Assert.Equal(new[]{scene.player},scene.gameManager.playersListLB);
    }

    [Fact]
    public void StartWithBigSize_GivesOnlyTheNextSpawn25Mass()
    {
        Scene scene=new Scene(false);
        // The flag is checked again after the spawn: it is cleared, so only one spawn gets mass 25
        // and camera size 7.5.
        GameManager.startWithBigSize=true;
        Host.Step();
        Assert.Equal(("25",7.5f,false),(text(scene.piece(0).playerMassTxtObj),scene.gameManager.mainCamera.orthographicSize,GameManager.startWithBigSize));
    }

    [Fact]
    public void Joystick_MovesThePlayer_SlowerWhenBigger_AndStopsOnRelease()
    {
        Scene scene=start();
        // A 100-unit drag to the right moves a mass-0 piece 3.5 units in ten steps.
        scene.drag(100,0);
        Host.Step(10);
        Assert.Equal(3.5f,scene.player.transform.position.x,3);
        scene.release();
        Host.Step(10);
        // After release the position holds, so movement stops with the joystick rather than
        // coasting.
        Assert.Equal(3.5f,scene.player.transform.position.x,3);
        // Mass 100 is set together with setScaleValue, because the size tier only changes when
        // that is called. The shorter 25-unit drag then moves the bigger piece only 0.75.
        scene.piece(0).mass=100;
        scene.piece(0).setScaleValue();
        scene.drag(0,25);
        Host.Step(10);
        Assert.Equal(0.75f,scene.player.transform.position.y,3);
    }

    [Fact]
    public void EatingFood_GrowsThePlayer_AndTheFoodFliesInAndComesBack()
    {
        Scene scene=start();
        GameManager game=scene.gameManager;
        Scene.touch(scene.player,scene.foods[0]);
        // One food takes mass from 0 to 1, scale to 1.02 and camera size to 5.1, and plays the
        // "eat" clip.
        Assert.Equal(("1",1.02f,5.1f),(text(scene.piece(0).playerMassTxtObj),scene.piece(0).defalutScaleValue,game.mainCamera.orthographicSize));
        Assert.Equal(("eat",true),(scene.audioSource.clip.name,scene.audioSource.isPlaying));
        // The copy taken from dummyPlayers at the current index is the one that flies toward the
        // eater.
        GameObject copy=game.dummyPlayers[game.dummyPlayerIndex];
        Host.Step(5);
        // Five steps in, the copy is between 0.1 and 1.5 units from the player, still on its way.
        Assert.InRange(Vector3.Distance(copy.transform.position,scene.player.transform.position),0.1f,1.5f);
        Host.Step(5);
        Assert.False(copy.activeSelf || scene.foods[0].activeSelf);
        // The eaten food returns after 240 more steps.
        Host.Step(240);
        Assert.True(scene.foods[0].activeSelf);

        scene.piece(0).mass=6;
        // A dead bot's drop uses foodType2 objects, found by tag here.
        game.generateFoodForDie(scene.smallBot.gameObject);
        GameObject pooled=GameObject.FindGameObjectsWithTag("foodType2")[0];
        // At mass 6, and then 7 after the drop is eaten, the split button stays hidden. Only the
        // next food, reaching 8, shows it.
        Assert.False(game.splitBtn.activeSelf);
        Scene.touch(scene.player,pooled);
        Assert.False(pooled.activeSelf);
        Assert.Equal(7,scene.piece(0).mass);
        Assert.False(game.splitBtn.activeSelf);
        Scene.touch(scene.player,scene.foods[1]);
        Assert.True(game.splitBtn.activeSelf);
    }

    [Fact]
    public void ScaleTiers_AreTheSameForBotsAndPlayers()
    {
        Scene scene=start();
        // The list holds both sides of each tier edge (49/50, 99/100, 199/200, 299/300) plus zero
        // and very large masses.
        foreach(int mass in new[]{0,49,50,99,100,199,200,299,300,450,5000})
        {
            scene.piece(0).mass=scene.smallBot.mass=mass;
            scene.piece(0).setScaleValue();
            scene.smallBot.setScaleValue();
            Assert.Equal(scene.piece(0).defalutScaleValue,scene.smallBot.defalutScaleValue,4);
        }
    }

    [Fact]
    public void SpeedBoosters_SpinTheFidgetFasterForTenSeconds()
    {
        Scene scene=start();
        // Boosters are touched in order, and the spin is read after each one, giving 500, 900 and
        // 1400.
        int[] spins=scene.boosters.Select(booster => { Scene.touch(scene.player,booster); return (int)spin(scene.piece(0)); }).ToArray();
        Assert.Equal(new[]{500,900,1400},spins);
        Assert.False(scene.boosters[0].activeSelf);
        float angle=scene.piece(0).transform.GetChild(0).eulerAngles.z;
        // After 499 steps (9.98 s) the boost still holds, and the angle has advanced at 1400 per
        // second.
        Host.Step(499);
        Assert.Equal(angle+1400*9.98f,scene.piece(0).transform.GetChild(0).eulerAngles.z,0);
        Assert.Equal(1400,spin(scene.piece(0)));
        // After 1700 steps in all, the spin is back to 200 and the first booster is active again.
        Host.Step(1201);
        Assert.Equal(200,spin(scene.piece(0)));
        Assert.True(scene.boosters[0].activeSelf);
    }

    [Fact]
    public void Coins_AreSavedAndShown()
    {
        Scene scene=start();
        Scene.touch(scene.player,scene.coins[0]);
        Scene.touch(scene.player,scene.coins[1]);
        // Two coins add 50 to the saved total, the shown text and the round count, so each coin is
        // worth 25.
        Assert.Equal((50,"50",50,false),(StoreManager.GetCoins(),scene.gameManager.myCoinsTxt.text,scene.gameManager.coinsCollectedCount,scene.coins[0].activeSelf));
    }

    [Fact]
    public void FightingBots_TheBiggerWins_AndTheRoundEndsOnTheResultPage()
    {
        Scene scene=start();
        GameManager game=scene.gameManager;
        scene.piece(0).mass=3;
        // Equal masses of 3 and 3 leave both sides unchanged, with no kill.
        hit(scene.player,scene.smallBot.gameObject);
        Assert.Equal((3,3,0),(scene.piece(0).mass,scene.smallBot.mass,game.enemiesKilledCount));

        scene.piece(0).mass=4;
        // At mass 4 the player beats the 3-mass bot. The player ends at 9, the kill count is 1,
        // and three foodType2 drops appear.
        hit(scene.player,scene.smallBot.gameObject);
        Assert.Equal((9,1,3),(scene.piece(0).mass,game.enemiesKilledCount,GameObject.FindGameObjectsWithTag("foodType2").Length));
        // The bot's mass is set to 9 so the test can see it reset. After 60 steps it is back to 3
        // and fully opaque.
        scene.smallBot.mass=9;
        Host.Step(60);
        Assert.Equal((3,"3",1f),(scene.smallBot.mass,text(scene.smallBot.playerMassTxtObj),scene.smallBot.GetComponent<SpriteRenderer>().color.a));

        // The 45-mass bot wins, shown as mass "45" and scale 1.9. Since the player had one piece,
        // the round ends on the result page with mass 9, one kill and no coins.
        hit(scene.player,scene.bigBot.gameObject);
        Host.Step();
        Assert.Equal(("45",1.9f),(text(scene.bigBot.playerMassTxtObj),scene.bigBot.transform.localScale.x));
        Assert.False(scene.player.activeSelf);
        Assert.True(game.resultPage.activeSelf);
        Assert.Equal(("9","1","0"),(game.resultMassTxt.text,game.resultKillsTxt.text,game.resultCoinsTxt.text));
    }

    [Fact]
    public void Bots_HeadForTheNearestFood_AndPickAnotherWhenItIsGone()
    {
        Scene scene=start();
        enemyController bot=scene.bigBot;
        // Moving the bot and clearing nearObj forces a new choice from (6,1). foods[4] is picked
        // and the bot moves downward toward it.
        bot.transform.position=new Vector3(6,1,0);
        bot.removeNearObj();
        Host.Step();
        Assert.Same(scene.foods[4],bot.nearObj);
        Assert.True(bot.transform.position.y<1);
        // Once foods[4] is eaten, the next step retargets the bot to foods[3].
        Scene.touch(scene.player,scene.foods[4]);
        Host.Step();
        Assert.Same(scene.foods[3],bot.nearObj);
    }

    [Fact]
    public void ABotEatingOneOfTwoPieces_TakesOnlyThatPiece()
    {
        Scene scene=start();
        scene.piece(0).mass=10;
        // Mass 10 splits into two pieces of 5.
        scene.gameManager.splitPlayer();
        GameObject lost=scene.gameManager.myPlayerList[1];
        hit(lost,scene.bigBot.gameObject);
        // The bot takes only the piece it touched. That piece's PhotonView is gone, and the round
        // goes on because a piece is left.
        Assert.Equal(new[]{5},masses(scene));
        Assert.Null(PhotonView.Find(lost.GetComponent<PhotonView>().viewID));
        Assert.False(scene.gameManager.resultPage.activeSelf);
    }

    [Fact]
    public void Split_MakesTwoHalvesThatFollowTheMainPiece_AndMergeBackAfterContacts()
    {
        Scene scene=start();
        scene.piece(0).mass=9;
        scene.gameManager.splitPlayer();
        // Mass 9 splits into 4 and 5, and the split button hides right away.
        Assert.Equal(new[]{4,5},masses(scene));
        Assert.False(scene.gameManager.splitBtn.activeSelf);
        Host.Step(16);
        Assert.True(scene.piece(1).readyToCollide);
        float flown=scene.piece(1).transform.position.x;
        // Sixteen steps after the split, the new piece is collidable and has flown to between 2.5
        // and 3 on x.
        Assert.InRange(flown,2.5f,3f);
        Host.Step(50);
        // Fifty steps later it has moved back toward the main piece by at least 0.5.
        Assert.InRange(scene.piece(1).transform.position.x,0.1f,flown-0.5f);

        // The merge needs contacts: enter plus one stay still leaves two pieces, and a second stay
        // joins them back into 9.
        hit(scene.player,scene.piece(1).gameObject);
        Scene.touch(scene.player,scene.piece(1).gameObject,"OnCollisionStay2D");
        Assert.Equal(2,masses(scene).Length);
        Scene.touch(scene.player,scene.piece(1).gameObject,"OnCollisionStay2D");
        Assert.Equal(new[]{9},masses(scene));
        Assert.Equal("9",text(scene.piece(0).playerMassTxtObj));
    }

    [Fact]
    public void Online_PickupsGoThroughTheMastersRpcs()
    {
        Scene scene=start(true);
        // In online mode, food, coin and booster give the same results as offline (mass 1, camera
        // 5.1, 25 coins, spin 500).
        Scene.touch(scene.player,scene.foods[0]);
        Scene.touch(scene.player,scene.coins[0]);
        Scene.touch(scene.player,scene.boosters[0]);
        Assert.Equal(("1",5.1f,"25",25,500f),(text(scene.piece(0).playerMassTxtObj),scene.gameManager.mainCamera.orthographicSize,
            scene.gameManager.myCoinsTxt.text,scene.gameManager.coinsCollectedCount,spin(scene.piece(0))));
        // After 800 steps the spin is back to 200 and all three pickups are active again.
        Host.Step(800);
        Assert.Equal(200f,spin(scene.piece(0)));
        Assert.True(scene.foods[0].activeSelf && scene.coins[0].activeSelf && scene.boosters[0].activeSelf);

        // With forced offline mode set during an online scene, a pickup still raises the mass, now
        // to 2.
        GameManager.isForceOfflineMode=true;
        Scene.touch(scene.player,scene.foods[1]);
        Assert.Equal("2",text(scene.piece(0).playerMassTxtObj));
    }

    [Fact]
    public void Online_BotFightsGoThroughEnemyHit_AndAResetBotTakesItsNextPositionAtOnce()
    {
        Scene scene=start(true);
        enemyController bot=scene.smallBot;
        void syncBot(float x) => bot.OnPhotonSerializeView(new PhotonStream(false,new object[]{new Vector3(x,0,0)}),new PhotonMessageInfo());
        // The first synced position is applied at once (x = 1). The second, x = 2, does not move
        // the bot right away.
        syncBot(1);
        syncBot(2);
        Assert.Equal(1,bot.transform.position.x);

        scene.piece(0).mass=3;
        // Online, the equal 3-against-3 fight changes nothing and the player stays active.
        hit(scene.player,bot.gameObject);
        Assert.True(scene.player.activeSelf);
        Assert.Equal((3,3),(scene.piece(0).mass,bot.mass));

        scene.piece(0).mass=4;
        hit(scene.player,bot.gameObject);
        // After the kill the bot is active again with mass 3, and its next synced position (7) is
        // applied at once, not smoothed.
        Assert.Equal(("9",1,3,true),(text(scene.piece(0).playerMassTxtObj),scene.gameManager.enemiesKilledCount,bot.mass,bot.gameObject.activeSelf));
        syncBot(7);
        Assert.Equal(7,bot.transform.position.x);

        hit(scene.player,scene.bigBot.gameObject);
        Assert.Equal(("45",true),(text(scene.bigBot.playerMassTxtObj),scene.gameManager.resultPage.activeSelf));
    }

    [Fact]
    public void Online_SplitPiecesMergeThroughSamePlayerHit()
    {
        Scene scene=start(true);
        scene.piece(0).mass=9;
        scene.gameManager.splitPlayer();
        // Both halves carry the same playerID, which routes their contacts through SamePlayerHit.
        Assert.Equal(scene.piece(0).playerID,scene.piece(1).playerID);
        Host.Step(16);
        hit(scene.player,scene.piece(1).gameObject);
        Scene.touch(scene.player,scene.piece(1).gameObject,"OnCollisionStay2D");
        // collisionCount counts the contacts, at 2 after enter and one stay, and is reset to 0
        // once the merge happens.
        Assert.Equal(2,scene.piece(0).collisionCount);
        Scene.touch(scene.player,scene.piece(1).gameObject,"OnCollisionStay2D");
        Assert.Equal(new[]{9},masses(scene));
        Assert.Equal(("9",0),(text(scene.piece(0).playerMassTxtObj),scene.piece(0).collisionCount));

        // A call naming view 999999, which no piece has, leaves the masses unchanged.
        scene.piece(0).SamePlayerHit(GameManager.myViewID,999999,50,3f);
        Assert.Equal(new[]{9},masses(scene));
    }

    [Fact]
    public void Online_AnotherClientsCopyFollowsTheOwnersStream()
    {
        Scene scene=start(true);
        scene.piece(0).mass=50;
        scene.drag(50,0);
        Host.Step(10);
        playerController copy=scene.otherClientsCopy();
        // The first sync gives the copy the owner's default name, mass text and skin, and the same
        // position and scale.
        Scene.sync(scene.piece(0),copy);
        Assert.Equal(("Fidget","50","fidget1"),(text(copy.playerNameTxtObj),text(copy.playerMassTxtObj),copy.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite.name));
        Assert.Equal((scene.player.transform.position.x,scene.player.transform.localScale.x),(copy.transform.position.x,copy.transform.localScale.x));
        float before=copy.transform.position.x;
        Host.Step(10);
        Scene.sync(scene.piece(0),copy);
        Host.Step();
        // A later sync moves the copy only partway toward the owner on the next step.
        Assert.InRange(copy.transform.position.x,before+0.01f,scene.player.transform.position.x-0.01f);

        // With skin index 5, the synced copy's sprite is null.
        GameManager.selectedFidgetIndex=5;
        playerController unknownSkin=scene.otherClientsCopy();
        Scene.sync(scene.piece(0),unknownSkin);
        Assert.Null(unknownSkin.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite);
    }
}
