/*
 * Starts loading the model bundle "Luffy.assetbundle" through ResourceManager. When loading
 * completes, it instantiates the result and assigns it as the model of the UIModel3D found at a
 * fixed scene path.
 */
using UnityEngine;

public class UIModel3DTesting : MonoBehaviour
{
	// Use this for initialization
	void Start () 
    {
        Singleleton<ResourceManager>.instance.GetModel("Luffy.assetbundle", ModelLoadComplete, null, false);
	}
    void ModelLoadComplete(LoadOper oper)
    {
        GameObject go = Instantiate(oper.bytes) as GameObject;
        UIModel3D m = GameObject.Find("UI Root/Camera/Panel/Sprite/Texture").GetComponent<UIModel3D>();
        m.model = go;
    }
}
