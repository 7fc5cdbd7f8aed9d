using Data;
using UnityEngine;
using Dordevel.Helpers.Singletons;

// Shakes Camera.main: each show adds to a strength that fades out, applied as a random offset to the camera's local position.
public class CameraShaker : SingletonBehaviour<CameraShaker>
{
    [SerializeField] private float maxShake = 1f;
    [SerializeField] private float fadeSpeed = 2f;
    [SerializeField] private float hitShake = 0.01f;
    [SerializeField] private float shootShake = 0.05f;

    private float shake;
    private Vector3 offset;
    private Transform shaken;

    public void ShowExplosion(Vector3 point, float power)
    {
        var camera = Camera.main;
        if (camera == null)
        {
            return;
        }

        var distance = (camera.transform.position - point).magnitude;
        Add(power * Constants.EXPLOSION_FORCE_DAMPING / Mathf.Max(1f, distance));
    }

    public void ShowHit(float damage)
    {
        Add(damage * hitShake);
    }

    public void ShowShoot()
    {
        Add(shootShake);
    }

    private void Add(float value)
    {
        shake = Mathf.Min(maxShake, shake + Mathf.Abs(value));
    }

    private void LateUpdate()
    {
        if (shaken != null)
        {
            shaken.localPosition -= offset;
        }

        offset = Vector3.zero;
        shaken = null;
        shake = Mathf.Max(0f, shake - fadeSpeed * Time.unscaledDeltaTime);

        var camera = Camera.main;
        if (camera == null || shake <= 0f)
        {
            return;
        }

        shaken = camera.transform;
        offset = new Vector3(Random.Range(-shake, shake), Random.Range(-shake, shake), 0f);
        shaken.localPosition += offset;
    }
}
