/*
 * Steps through numbered variants of the Ingame scene. The static count survives scene reloads:
 * Start shows it, invokes the matching unityEvents entry, and for 9 and 13 to 15 hides Hider
 * objects or switches the main camera's rendering path. PressModo advances count and reloads until
 * every event has run. While count is above zero, Update gives each spawned ramp the material
 * mati[count].
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Modo : MonoBehaviour
{
    static int count = 0;

    bool cbool = true;
    float timer = 3;
    Text text;

    public UnityEvent[] unityEvents;
    public Mesh[] ReplaceMeshes;

    List<Transform> recolouredRamps = new List<Transform>();
    public Material[] mati;

    public GameObject[] Hider;
    public GameObject Canvas;

    void Start()
    {
        Debug.LogError("dsdsd" + Camera.main.renderingPath);
        text = GetComponentInChildren<Text>();
        text.text = "Modo: " + count;
        // unityEvents needs an entry for every count reached; PressModo stops reloading once count
        // reaches its length.
        unityEvents[count].Invoke();

        if (count == 9)
        {
            foreach (var hd in Hider)
            {
                if (hd)
                    hd.SetActive(false);
            }
        }
        if (count == 13)
            Camera.main.renderingPath = RenderingPath.DeferredShading;
        if (count == 14)
            Camera.main.renderingPath = RenderingPath.DeferredLighting;
        if (count == 15)
            Camera.main.renderingPath = RenderingPath.VertexLit;
    }
    public void PressModo()
    {
        count++;
        // Past the last event, the scene is not reloaded and only the label changes.
        if (count >= unityEvents.Length)
        {
            text.text = "Modo: Fin";
        }
        else
            SceneManager.LoadScene("Ingame");
    }
    private void Update()
    {
        if (count != 0)
        {
            // Searched every frame while count is non-zero, so ramps built later are also picked
            // up.
            BuildObjScript[] builders = FindObjectsOfType<BuildObjScript>();
            foreach(var builder in builders)
            {
                var tr = builder.transform;
                // recolouredRamps ensures each ramp is recoloured only once. mati needs an entry for
                // every count used.
                if(tr.name == "Ramp(Clone)"&& recolouredRamps.Contains(tr) == false)
                {
                    tr.GetChild(1).GetComponent<Renderer>().sharedMaterial = mati[count];
                    recolouredRamps.Add(tr);
                }
            }
        }
    }
}
