// Stand-in for Unity's Camera (UnityEngine): perspective projection from fieldOfView and the Screen size, for running the game off-engine.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)Screen.width / Screen.height;

        private float TanHalfFov => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // x, y in pixels; z the depth along the camera's forward (negative behind it).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = v.z * TanHalfFov;
            return new Vector3((v.x / (h * aspect) + 1f) * 0.5f * pixelWidth, (v.y / h + 1f) * 0.5f * pixelHeight, v.z);
        }

        // The ray starts on the near plane.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = TanHalfFov;
            Vector3 local = new Vector3((position.x / pixelWidth * 2f - 1f) * tan * aspect, (position.y / pixelHeight * 2f - 1f) * tan, 1f);
            Vector3 dir = transform.rotation * local;
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }
    }
}
