/*
 * Supplies the tank's steering input by pointing it at a spot 100 units ahead along z on the x=0
 * line, expressed in the tank's local space.
 */
using Game.Objects;
using UnityEngine;

namespace Game
{
public class TankMover : MonoBehaviour
{
    [SerializeField] private bool keyboardRide;
    private Tank tank;

    public void Init(Tank tank) {
        this.tank = tank;
    }

    public Vector2 GetMove()
	{
		// For example, a tank at x=3 facing +z gets a local direction of about (-0.03, 1), a
		// slight steer back toward x=0.
		var movePos = new Vector3(0, 0, tank.transform.position.z + 100);
		var dir = tank.transform.InverseTransformDirection((movePos - tank.transform.position).normalized);
        return new Vector2(dir.x, dir.z);
	}
}
}
