// Stand-in for the Unity engine: an orthographic Camera projecting from its transform onto the Screen.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        // Half the view height in world units.
        public float orthographicSize { get; set; } = 5f;

        float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }

        // Pixels from the bottom-left corner; z is the distance in front of the camera along its forward.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 d = position - t.position;
            return new Vector3(Screen.width * 0.5f + Vector3.Dot(d, t.right) * PixelsPerUnit,
                               Screen.height * 0.5f + Vector3.Dot(d, t.up) * PixelsPerUnit,
                               Vector3.Dot(d, t.forward));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            return t.position + t.right * ((position.x - Screen.width * 0.5f) / PixelsPerUnit)
                              + t.up * ((position.y - Screen.height * 0.5f) / PixelsPerUnit)
                              + t.forward * position.z;
        }
    }
}
