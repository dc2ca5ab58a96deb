using UnityEngine;

/// <summary>
/// On the scene object tagged "Environment": holds the GTP carrier prefab that a unit dropping from
/// level 2 spawns.
/// </summary>
public class TrialInitialize : MonoBehaviour
{
    public GameObject agent_GTP_PF;
}
