using UnityEngine;

public class SkinManager : MonoBehaviour
{
    public GameObject[] Hats;
    public GameObject[] Skins;

    public void ShowHat(int id)
    {
        Show(Hats, id);
    }

    public void ShowSkin(int id)
    {
        Show(Skins, id);
    }

    void Show(GameObject[] items, int id)
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i].SetActive(i == id);
        }
    }
}
