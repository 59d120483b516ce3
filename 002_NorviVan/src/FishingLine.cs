/*
 * Keeps a LineRenderer in step with this object's SpriteRenderer after each frame's movement. The
 * line is shown only while the sprite is, its second point is moved to a point near this object,
 * and its material gets both line ends in screen pixels plus the pixel-perfect camera's pixel
 * ratio. Shader property ids are looked up once and cached. If the shader lacks either property,
 * the line falls back to a width of 1.
 */
using UnityEngine;
using UnityEngine.U2D;
public class FishingLine : MonoBehaviour
{
    public LineRenderer fishingLine;

    private SpriteRenderer sprite;
    private int fishingLineEndpointId = -1;
    private int fishingLineScalingId = -1;

    private void LateUpdate() {
        sprite = GetComponent<SpriteRenderer>();
        RefreshBobber();
    }

    private void RefreshBobber() {
        if (sprite.enabled != fishingLine.enabled) {
            fishingLine.enabled = sprite.enabled;
        }
        if (sprite.enabled) {
            var offset = new Vector3(0.5f, 0);
            offset = transform.TransformVector(offset);
            // The local half-unit offset is turned into world space, then half a world unit is
            // taken off x. With no rotation or scale the two cancel, and the end lands on this
            // object's position.
            var endPos = transform.position + offset + new Vector3(-0.5f, 0);

            // SetPosition takes a point in the line's own space here, so the world point is
            // converted into it first.
            var handTransform = fishingLine.transform.InverseTransformPoint(endPos);
            fishingLine.SetPosition(1, handTransform);

            var mat = fishingLine.material;
            Vector3 screenEndPosition = Camera.main.WorldToScreenPoint(endPos);
            Vector3 screenStartPosition = Camera.main.WorldToScreenPoint(fishingLine.transform.position);
            var vec = new Vector4(screenEndPosition.x, screenEndPosition.y, screenStartPosition.x, screenStartPosition.y);
            var ratio = Camera.main.GetComponent<PixelPerfectCamera>().pixelRatio;
            // -1 means not looked up yet. The lookup turns a property index into the name id that
            // SetVector and SetInt take.
            if (fishingLineEndpointId == -1) {
                var shader = mat.shader;
                fishingLineEndpointId = shader.FindPropertyIndex("_Endpoints");
                if (fishingLineEndpointId != -1) {
                    fishingLineEndpointId = shader.GetPropertyNameId(shader.FindPropertyIndex("_Endpoints"));
                }
                fishingLineScalingId = shader.FindPropertyIndex("_ScalingFactor");
                if (fishingLineScalingId != -1) {
                    fishingLineScalingId = shader.GetPropertyNameId(fishingLineScalingId);
                }
            }

            if (fishingLineEndpointId != -1 && fishingLineScalingId != -1) {
                mat.SetVector(fishingLineEndpointId, vec);
                mat.SetInt(fishingLineScalingId, ratio);
            } else {
                fishingLine.startWidth = fishingLine.endWidth = 1.0f;
            }
        }
    }
}
