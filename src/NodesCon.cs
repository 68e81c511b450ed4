using UnityEngine;

/// <summary>
/// Holds the tracked hand's nodes, filled by the scene. hand_control logs the local position of
/// nodes[0] as the hand position of each recorded frame.
/// </summary>
public class NodesCon : MonoBehaviour
{
    public GameObject[] nodes;
}
