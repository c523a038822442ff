/*
 * Turns a sprite to share the orbit camera's rotation on a throttled schedule set by its type.
 * LateUpdate counts frames and calls Rotate only on some of them, while ForceUpdate runs it at
 * once. Rotate skips objects beyond the camera's render distances and rescales text with distance.
 * When separateZRotation is set, it also rolls the sprite by ZRotation and places it around its
 * parent, so that mode needs a parent transform.
 */
using UnityEngine;

public class BillboardSprite : MonoBehaviour
{
    public enum BillboardType {Entity, Scenery, Text};

    private Vector3 realPosition;

    [SerializeField]
    private SpriteRenderer spriteRenderer;

    public BillboardType Type;

    private float zRotation = 0f;
    private float height = 0.75f;

    [SerializeField]
    private float zRotationOffset;

    private int throttledFrame = 0;

    [SerializeField]
    private bool separateZRotation = false;

    public float ZRotation
    {
        get {
            return zRotation;
        }
        set {
            zRotation = value;
        }
    }

    private void LateUpdate()
    {
        ThrottledUpdate();
    }

    private void ThrottledUpdate() {
        switch(Type) {
            case BillboardType.Entity:
                // The period in frames is TargetFramerate divided by the wanted rate. At a target
                // of 120, entities turn every 2nd frame, scenery every 4th and text every 8th.
                throttledFrame = (throttledFrame + 1) % (Settings.Instance.TargetFramerate / 60);
            break;
            case BillboardType.Scenery:
                throttledFrame = (throttledFrame + 1) % (Settings.Instance.TargetFramerate / 30);
            break;
            case BillboardType.Text:
                throttledFrame = (throttledFrame + 1) % (Settings.Instance.TargetFramerate / 15);
            break;
        }
        if(throttledFrame != 0) { return; }
        Rotate();
    }

    public void ForceUpdate() {
        Rotate();
    }

    private void Rotate() {
        if(!CameraOrbit.Instance.Target) { return; };
        switch(Type) {
            case BillboardType.Entity:
                if(Vector3.Distance(CameraOrbit.Instance.Target.position, transform.position) > CameraOrbit.Instance.EntityRenderDistance) { return; }
            break;
            case BillboardType.Scenery:
                if(Vector3.Distance(CameraOrbit.Instance.Target.position, transform.position) > CameraOrbit.Instance.SceneryRenderDistance) { return; }
            break;
            case BillboardType.Text:
                // Text grows with camera distance to keep a steady on-screen size: 10 units away
                // gives a scale of 0.85.
                float size = Vector3.Distance(CameraOrbit.Instance.TruePosition, transform.position) * 0.085f;
                transform.localScale = new Vector3(size, size, size);
            break;
            default:
                return;
        }

        // Forward and up are taken from the camera's own axes, so the sprite plane lies parallel
        // to the view instead of pointing at the camera position.
        transform.LookAt(transform.position + CameraOrbit.Instance.transform.rotation * Vector3.forward,
                         CameraOrbit.Instance.transform.rotation * Vector3.up);

        if(separateZRotation) {
           // The roll is taken relative to camera yaw: ZRotation 90 with yaw 0 gives (360 - 90 +
           // 360) % 360 = 270.
           float angleOfRotation = (360.0f - zRotation + (360 - CameraOrbit.Instance.transform.rotation.eulerAngles.y)) % 360.0f;
           realPosition = transform.parent.position;

           Vector3 directionToCamera = (CameraOrbit.Instance.transform.position - transform.position).normalized;
           directionToCamera = new Vector3(directionToCamera.x, 0f, directionToCamera.z);

           float radius = 0.5f;

           // The sprite sits on a 0.5 circle around the parent at the ZRotation angle, converted
           // from degrees to radians and lifted by height. The flattened camera direction then
           // pushes it one unit toward the camera.
           Vector3 offsetVector = new Vector3(
               Mathf.Cos(Mathf.Deg2Rad * zRotation) * radius,
               height,
               Mathf.Sin(Mathf.Deg2Rad * zRotation) * radius
           );

           transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, -angleOfRotation - zRotationOffset);
           transform.position = realPosition + directionToCamera + offsetVector;
        }
    }
}
