/*
 * Applies a stored force to the body every physics step, so a force set once keeps acting until
 * SetForce, ZeroForce or StopMotion replaces it.
 */
using UnityEngine;

public class body_Actuate_Dimer : MonoBehaviour 
{

	public GameObject thisBody_Obj;

    //Actuator Variables
    private Rigidbody thisBody;
    private Vector3 currentForce;

    // Use this for initialization
    void Start () 
	{
        thisBody = thisBody_Obj.GetComponent<Rigidbody>();
        currentForce = new Vector3(0f, 0f, 0f);
    }

    public void ZeroForce()
    {
        currentForce = new Vector3(0f, 0f, 0f);
    }

    public void StopMotion()
    {
        ZeroForce();
        // Clearing the velocity as well as the force halts the body at once instead of letting it
        // coast.
        thisBody.velocity = new Vector3(0f, 0f, 0f);
    }

    public void SetForce(Vector3 newForce)
    {
        currentForce = newForce;
    }

    void FixedUpdate()
	{
        thisBody.AddForce(currentForce);
    }
}
