/*
 * Handles a click on a chat label by reading the link under the click and sending it to Lua
 * according to its prefix: role details, reply, voice playback, team invite or guild invite. Each
 * field is cut from the link text between a named begin marker and end marker by GetContent.
 */
using UnityEngine;

public class OpenURL : MonoBehaviour {
	void OnClick () 
	{
        UILabel lb = GetComponent<UILabel>();
        Log.EditorLog("OpenURL");
		if(lb != null) {
            // Takes the link under the last click's world point; a null or empty result ends the
            // handler with no call.
            string url = lb.GetUrlAtPosition (UICamera.lastWorldPosition);

            Log.EditorLog(url);
			if(string.IsNullOrEmpty(url) == false) {
                if (url.StartsWith("roleID"))//点开玩家详情
                {
                    string roleId = GetContent(url, "roleID", "roleIDEnd");
                    string name = GetContent(url, "name", "nameEnd");
                    object[] objParam = new object[4];
                    objParam[0] = true;
                    objParam[1] = UICamera.lastWorldPosition;
                    objParam[2] = roleId;
                    objParam[3] = name;
                    Singleleton<LuaManager>.instance.CallLuaFunction("ChatPanel.SetRolePanelPos", 4, objParam);
                }
                else if (url.StartsWith("reply"))//点击回复某人
                {
                    string sRoleId = GetContent(url, "sRoleID", "sRoleIDEnd");
                    string sRoleName = GetContent(url, "sName", "sNameEnd");
                    string replyId = GetContent(url, "rRoleID", "rRoleIDEnd");
                    string replyName = GetContent(url, "rName", "rNameEnd");
                    object[] objParam = new object[4];
                    objParam[0] = sRoleId;
                    objParam[1] = sRoleName;
                    objParam[2] = replyId;
                    objParam[3] = replyName;
                    Singleleton<LuaManager>.instance.CallLuaFunction("ChatPanel.ReplyPersonHandler", 4, objParam);
                }
                else if(url.StartsWith("audio"))//播放录音
                {
                    string audioId = GetContent(url, "audioID", "audioIDEnd");
                    Singleleton<LuaManager>.instance.CallLuaFunctionWithStrParam("ChatPanel.RequestVoice", audioId);
                }
                else if(url.StartsWith("embInvite"))//队伍邀请
                {
                    string copyId = GetContent(url, "copyID", "copyIDEnd");
                    string teamId = GetContent(url, "teamID", "teamIDEnd");
                    // The inviter's id uses the same roleID markers as the role-details link.
                    string inviteId = GetContent(url, "roleID", "roleIDEnd");
                    object[] invite = new object[3];
                    invite[0] = copyId;
                    invite[1] = teamId;
                    invite[2] = inviteId;
                    Singleleton<LuaManager>.instance.CallLuaFunction("ChatPanel.EmbattleInviteTeam", 3, invite);
                }
                else if(url.StartsWith("guild"))//公会入会邀请
                {
                    string resId = GetContent(url, "resID", "resIDEnd");
                    object[] invite = new object[1];
                    invite[0] = resId;
                    Singleleton<LuaManager>.instance.CallLuaFunction("ChatPanel.GuildOpenResView", 1, invite);
                }
			}
		}
	}

    /// <summary>
    /// Returns the text between the first occurrence of begStr and the first occurrence of endStr.
    /// For "roleID42roleIDEnd": begPos = 0 + 6 = 6, endPos = 8, giving "42". A missing end marker
    /// makes endPos -1, and Substring then throws ArgumentOutOfRangeException.
    /// </summary>
    private string GetContent(string url, string begStr, string endStr)
    {
        int begPos = url.IndexOf(begStr) + begStr.Length;
        int endPos = url.IndexOf(endStr);
        return url.Substring(begPos, endPos - begPos);
    }
}
