using UnityEngine;

/// <summary>
/// Keeps its object on objectToFollow.
/// </summary>
public class followObject : MonoBehaviour
{
    public Transform objectToFollow;

    void Update()
    {
        if (objectToFollow != null)
            transform.position = objectToFollow.position;
    }
}
