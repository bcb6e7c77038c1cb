// Stand-in for the RCC_CarControllerV3 car-controller asset that the bus drives with: only the speed,
// which the driver (here the example) sets. No physics.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour {

	public float speed;
}
