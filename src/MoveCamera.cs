/*
 * Each frame, places this object at the assigned transform's position, leaving rotation unchanged.
 */
using UnityEngine;

public class MoveCamera : MonoBehaviour
{
    [SerializeField] private Transform cameraPosition;
    void Update()
    {
        transform.position = cameraPosition.position;
    }
}
