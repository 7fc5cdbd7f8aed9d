/*
 * Animates a tank track. TrackMove scrolls a per-instance copy of the track material and turns the
 * wheel meshes by an angle tied to the same distance. FixedUpdate places the wheel points at the
 * wheel colliders' poses, clamped to a lowest local height. Init must run first: it builds the
 * state once, resets offsets and angles on every call, and applies them through TrackMove(0).
 */
using UnityEngine;


public class TankTrack : MonoBehaviour
{	
	[SerializeField]
	private float moveCoef = 0.0951997815f;

	public WheelCollider[] WheelsCollider;
	public Transform[] WheelsPoint;
	public Transform[] WheelsMesh;
	public SkinnedMeshRenderer GsncRenderer;

	public Transform[] AdditionalWheelsRotate;

	public bool InversRotate;
	public bool InversAdditionWheelsRotate;

	private Material _gsncMaterial;
	private Vector2 _trackOffset;
	private Vector3[] _wheelPointOffset;
	private Vector3[] _wheelStartAngle;

	private bool _initialized;

	private Vector3 _wheelAngle;
	private Vector3 _additonWheelAngle;
	private float _wheelAngleKoef;
	private float _wheelMinY;
	private float _wheelPositionDelta;

	public void Init()
	{
		if (!_initialized)
		{
			// Initialize inner variables
			_gsncMaterial = new Material(GsncRenderer.sharedMaterial);
			// Offset changes then touch only this track's copy, which OnDestroy destroys.
			GsncRenderer.sharedMaterial = _gsncMaterial;
			_trackOffset = _gsncMaterial.mainTextureOffset;
			_wheelPointOffset = new Vector3[WheelsPoint.Length];
			for (int i = 0; i < WheelsPoint.Length; i++)
			{
				_wheelPointOffset[i].z = 0f;
				_wheelPointOffset[i].x = 0f;
			}
			_wheelStartAngle = new Vector3[WheelsMesh.Length];
			for (int i = 0; i < WheelsMesh.Length; i++)
			{
				_wheelStartAngle[i] = WheelsMesh[i].localEulerAngles;
				// Each wheel gets a random starting pitch from 0 to 360 degrees, which TrackMove
				// adds to the shared angle.
				_wheelStartAngle[i].x = Random.Range(0f, 360f);
			}
			// Every wheel uses the first collider's radius; radius 0.5 gives -0.5 × 40 × π ≈ -62.8
			// degrees per unit of scaled movement.
			_wheelAngleKoef = -WheelsCollider[0].radius * 40f * Mathf.PI;
			_initialized = true;
			// Sets the lowest local height as 0.35 world units below the starting height, divided
			// by the parent's y scale; a start of 1 with scale 0.5 gives 0.3.
			_wheelMinY = WheelsPoint[0].localPosition.y - 0.35f / WheelsPoint[0].parent.localScale.y;
		}
		// Refresh mesh
		_trackOffset = Vector2.zero;
		_wheelAngle = Vector3.zero;
		if (AdditionalWheelsRotate.Length > 0)
		{
			_additonWheelAngle = AdditionalWheelsRotate[0].localEulerAngles;
		}
		// Set Wheels position
		_wheelPositionDelta = WheelsCollider[0].radius;
		TrackMove(0f);
	}

	private void OnDestroy()
	{
		Destroy(_gsncMaterial);
	}

	private void FixedUpdate()
	{
		if (!_initialized)
		{
			return;
		}
		// Set Wheels position
		for (int i = 0; i < WheelsPoint.Length; i++)
		{
			Vector3 pos;
			Quaternion rot;
			WheelsCollider[i].GetWorldPose(out pos, out rot);
			
			// Drops the point by one wheel radius, from the collider's wheel centre to its bottom.
			pos.y -= _wheelPositionDelta;
			WheelsPoint[i].position = pos;
			pos = WheelsPoint[i].localPosition;
			// The clamp is applied in local space, where _wheelMinY was computed.
			if (pos.y < _wheelMinY)
			{
				pos.y = _wheelMinY;
			}
			WheelsPoint[i].localPosition = pos;
		}
	}

	public void TrackMove(float value)
	{
		// Move track itself
		value *= moveCoef;
		// Move Material
		_trackOffset.y += value;
		_gsncMaterial.mainTextureOffset = _trackOffset;
		// Move mesh
		_wheelAngle.x += value * _wheelAngleKoef * (InversRotate ? -1 : 1);
		// Additional wheels turn at the same rate with their own inversion; with both flags set
		// the signs cancel.
		_additonWheelAngle.x += value * _wheelAngleKoef * (InversRotate ? -1 : 1) * (InversAdditionWheelsRotate ? -1 : 1);
		for (int i = 0; i < WheelsMesh.Length; i++)
		{
			// Assigns the Euler angles outright from the accumulated total, so the result does not
			// depend on the transform's previous rotation.
			WheelsMesh[i].localEulerAngles = _wheelAngle + _wheelStartAngle[i];
		}
		for (int i = 0; i < AdditionalWheelsRotate.Length; i++)
		{
			AdditionalWheelsRotate[i].localEulerAngles = _additonWheelAngle;
		}
	}
}
