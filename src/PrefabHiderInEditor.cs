using UnityEngine;

public class PrefabHiderInEditor : MonoBehaviour
{
    void Start()
    {
        // Start runs before this object's first rendered frame, so players never see it.
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
