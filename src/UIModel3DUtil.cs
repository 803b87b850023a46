/*
 * Shared settings for UI-model cameras: the texture shader, clip planes, and start positions with
 * per-step offsets for placing each camera.
 */
using UnityEngine;

public class UIModel3DUtil
{
    public static Shader ShaderForUIModel3DTex = Shader.Find("Custom/UIModel3DTexture");

    /// <summary>
    /// RTCameraTool places models halfway between these planes, 50 units ahead of the camera.
    /// </summary>
    public static float CamNearClipPlane = 0;
    public static float CamFarClipPlane = 100;

    public static Vector3 CamInitPos_Normal = Vector3.zero;
    public static Vector3 CamDeltaPos_Normal = new Vector3(200, 0, 0);

    public static Vector3 CamInitPos_RenderTex = new Vector3(0, 1000, 0);
    public static Vector3 CamDeltaPos_RenderTex = new Vector3(0, 200, 0);

    public static Vector3 TurnCamInitPos = new Vector3(2000, 2000, 2000);

}
