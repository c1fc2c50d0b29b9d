using UnityEngine;

public static class StoreManager
{
    public static void AddCoins(int coins)
    {
        PlayerPrefs.SetInt("coins",GetCoins()+coins);
    }

    public static int GetCoins()
    {
        return PlayerPrefs.GetInt("coins",0);
    }
}
