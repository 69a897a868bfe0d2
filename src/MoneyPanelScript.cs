using UnityEngine;

public class MoneyPanelScript : MonoBehaviour
{
    public static void AddMoney(int amount, float delay)
    {
        SaveSystem.SetInt("Money", SaveSystem.GetInt("Money") + amount);
    }

    public static void AddXp(int amount, float delay)
    {
        SaveSystem.SetInt("Xp", SaveSystem.GetInt("Xp") + amount);
    }
}
