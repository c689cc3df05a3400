using UnityEngine;

public class LoadingController : MonoBehaviour
{
    public GameObject panelLoading;
    public static LoadingController instance;

    // Start is called before the first frame update
    void Start()
    {
        // Assigned in Start, so instance is still null for callers that run earlier in the first
        // frame.
        if(instance==null)
        {
            instance = this;
        }
    }

    public void ShowLoading()
    {
        panelLoading.SetActive(true);
    }
}
