// The start: plays one round as Unity would run it, offline, or with "online" as Photon's master
// client, and prints what the game shows after each event (the engine's log goes to stderr).
using System;
using UnityEngine;

bool online=args.Length>0 && args[0]=="online";
Scene scene=new Scene(online);
GameManager game=scene.gameManager;

void show(string happened)
{
    playerController p=scene.piece(0);
    string[] pieces=game.myPlayerList.ConvertAll(o=>o.GetComponent<playerController>().playerMassTxtObj.GetComponent<TextMesh>().text).ToArray();
    Console.WriteLine($"{happened,-34} {p.playerNameTxtObj.GetComponent<TextMesh>().text} ({p.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite})"
        +$" mass {string.Join("+",pieces)} scale {p.transform.localScale.x:F2} speed {p.speedValue:F2} spin {p.transform.GetChild(0).gameObject.GetComponent<loopRotate>().speed}"
        +$" at {p.transform.position} camera {game.mainCamera.orthographicSize:F1} coins {game.myCoinsTxt.text} split button {(game.splitBtn.activeSelf?"on":"off")}");
}

Console.WriteLine(online?"Online round, this client the master":"Offline round");
Host.Step();
show("spawned");
Host.Step(15);
Console.WriteLine($"ready to collide after 0.3 s: {scene.piece(0).readyToCollide}, leaderboard {game.playersListLB.Count}");

scene.drag(50,0);
Host.Step(10);
show("dragged right for 0.2 s");
scene.release();
Host.Step(10);
show("released for 0.2 s");

for(int i=0;i<3;i++)
{
    Scene.touch(scene.player,scene.foods[i]);
    Host.Step();
    show("ate "+scene.foods[i].name);
}
Console.WriteLine($"eat sound {scene.audioSource.clip} played: {scene.audioSource.isPlaying}; its copy flying in: {game.dummyPlayers[game.dummyPlayerIndex].activeSelf}");
Host.Step(10);
Console.WriteLine($"0.2 s later the copy is hidden: {!game.dummyPlayers[game.dummyPlayerIndex].activeSelf}; the food: {scene.foods[0].activeSelf}");
Host.Step(250);
Console.WriteLine($"5 s later the food is back: {scene.foods[0].activeSelf}");

foreach(GameObject booster in scene.boosters)
{
    Scene.touch(scene.player,booster);
    Host.Step();
    show("took "+booster.name);
}
Host.Step(500);
show("10 s after the last booster");
Host.Step(1200);
show("spin eased back");

foreach(GameObject coin in scene.coins)
{
    Scene.touch(scene.player,coin);
    Host.Step();
    show("picked up "+coin.name);
}
Console.WriteLine($"coins collected {game.coinsCollectedCount}, saved {StoreManager.GetCoins()}");

Scene.touch(scene.player,scene.smallBot.gameObject,"OnCollisionEnter2D");
Host.Step();
show($"met the small bot (mass {scene.smallBot.mass})");
Scene.touch(scene.player,scene.foods[3]);
Scene.touch(scene.player,scene.smallBot.gameObject,"OnCollisionEnter2D");
Host.Step();
show("ate Food3 and the small bot");
Console.WriteLine($"enemies killed {game.enemiesKilledCount}; food dropped {GameObject.FindGameObjectsWithTag("foodType2").Length}; small bot alpha {scene.smallBot.GetComponent<SpriteRenderer>().color.a:F2}");
Host.Step(60);
Console.WriteLine($"1.2 s later the small bot is back: mass {scene.smallBot.mass} at {scene.smallBot.transform.position}, alpha {scene.smallBot.GetComponent<SpriteRenderer>().color.a:F2}");

game.splitPlayer();
Host.Step(20);
show("pressed split, 0.4 s later");
Console.WriteLine($"new piece at {scene.piece(1).transform.position} (target {scene.piece(1).splitTargetPos}), ready {scene.piece(1).readyToCollide}");
int mergedViewID=scene.piece(1).GetComponent<PhotonView>().viewID;
Scene.touch(scene.player,scene.piece(1).gameObject,"OnCollisionEnter2D");
show("pieces touch");
Scene.touch(scene.player,scene.piece(1).gameObject,"OnCollisionStay2D");
Scene.touch(scene.player,scene.piece(1).gameObject,"OnCollisionStay2D");
Host.Step();
show("pieces stay together, merged");
if(online)
{
    scene.player.GetComponent<PhotonView>().RPC("SamePlayerHit",PhotonTargets.AllViaServer,GameManager.myViewID,mergedViewID,99,9f);
    show("late SamePlayerHit, only warned");
}

if(online)
{
    playerController other=scene.otherClientsCopy();
    GameObject copy=other.gameObject;
    Scene.sync(scene.piece(0),other);
    Console.WriteLine($"another client's copy: {other.playerNameTxtObj.GetComponent<TextMesh>().text} ({copy.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite}) mass {other.playerMassTxtObj.GetComponent<TextMesh>().text} scale {copy.transform.localScale.x:F2} at {copy.transform.position}");
    scene.drag(50,0);
    Host.Step(10);
    scene.release();
    Scene.sync(scene.piece(0),other);
    Host.Step();
    Console.WriteLine($"player moved to {scene.player.transform.position}; the copy eases from there: {copy.transform.position}");
}

Scene.touch(scene.player,scene.bigBot.gameObject,"OnCollisionEnter2D");
Host.Step();
Console.WriteLine($"the big bot ate the player: bot mass {scene.bigBot.playerMassTxtObj.GetComponent<TextMesh>().text} scale {scene.bigBot.transform.localScale.x:F2}; food dropped {GameObject.FindGameObjectsWithTag("foodType2").Length}; player shown {scene.player.activeSelf}");
Console.WriteLine($"result page {(game.resultPage.activeSelf?"shown":"hidden")}: mass {game.resultMassTxt.text}, enemies killed {game.resultKillsTxt.text}, coins collected {game.resultCoinsTxt.text}");
