/*
 * Each physics step sets Bond1f from bond1_Obj's tag: DummyGO frees the site and Dimer marks it
 * taken; any other tag leaves it as it is.
 */
using UnityEngine;

public class Bond1_State_Manager_Gamma : MonoBehaviour
{
    public bool Bond1f;

    public GameObject bond1_Obj;

    void FixedUpdate()
    {
        if (bond1_Obj.tag == "DummyGO")
        {
            Bond1f = false;
        }

        if (bond1_Obj.tag == "Dimer")
        {
            Bond1f = true;
        }
    }
}
