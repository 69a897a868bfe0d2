// Stand-in for Photon, the multiplayer network: no server is reached here, so it is connected only in offline mode.
using UnityEngine.SceneManagement;

public static class PhotonNetwork
{
    public static bool offlineMode;

    public static bool connected => offlineMode;

    public static void Disconnect() => offlineMode = false;

    public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);
}
