using UnityEngine;

public class TankShadowFollower : MonoBehaviour
{

	private Transform myTransform;
	private Transform targetTransform;

	private Vector3 upVector;

	// Use this for initialization
	private void Start ()
	{
		myTransform = transform;
		targetTransform = myTransform.parent;
		upVector = Vector3.up;
	}

	// Update is called once per frame
	private void Update ()
	{
		var direction = targetTransform.forward;
		// Dropping the vertical part keeps the shadow level while the tank pitches or rolls, and
		// it still turns with the tank's heading.
		direction.y = 0f;
		myTransform.rotation = Quaternion.LookRotation(direction, upVector);
	}
}
