using UnityEngine;

/// <summary>
/// On a GTP carrier; Body_Sense_Dimer offers the carrier for activation only while GTP_State is true.
/// </summary>
public class State_Manager_GTP : MonoBehaviour
{
    public bool GTP_State;
}
