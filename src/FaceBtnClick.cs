/*
 * When clicked, passes this button's GameObject as the only argument to the Lua function
 * ChatPanel.AddEmotionChat.
 */
using UnityEngine;

public class FaceBtnClick : MonoBehaviour {
    public void OnClick()
    {
        object[] objParam = new object[1];
        objParam[0] = this.gameObject;
        Singleleton<LuaManager>.instance.CallLuaFunction("ChatPanel.AddEmotionChat", 1, objParam);
    }
}
