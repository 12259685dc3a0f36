using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; it has no behaviour of its own.
/// </summary>
public class Globals : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
