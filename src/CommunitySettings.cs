using System;
using System.Collections.Generic;
using com.playGenesis.VkUnityPlugin;
using com.playGenesis.VkUnityPlugin.MiniJSON;

/// <summary>
/// A VK community and whether the signed-in user is in it.
/// </summary>
[Serializable]
public class CommunitySettings {
    public string url;
    public string groupId;
    public string inviteMessageLocalizationID;

    public enum JoinStatus { Unknown, NotJoined, Joined }
    public JoinStatus joinStatus;

    /// <summary>
    /// Forgets the join status.
    /// </summary>
    public void Reset () {
        joinStatus = JoinStatus.Unknown;
    }

    /// <summary>
    /// Asks VK whether the user is a member.
    /// </summary>
    public void UpdateJoinStatus (string userId) {
        VKRequest rq = new VKRequest () {
            url = "groups.isMember?group_id=" + groupId + "&user_id=" + userId,
            CallBackFunction = OnResponceGet
        };
        VkApi.VkApiInstance.Call (rq);
    }

    /// <summary>
    /// Sets the status from a groups.isMember answer, or from a groups.join answer (request data {true}).
    /// </summary>
    public void OnResponceGet (VKRequest resp) {
        if (resp.error != null) {
            GlobalErrorHandler.Instance.Notification.Notify (resp);
            return;
        }
        Dictionary<string, object> d = Json.Deserialize (resp.response) as Dictionary<string, object>;
        object value;
        bool yes = d != null && d.TryGetValue ("response", out value) && value is long && (long) value == 1;
        bool isJoin = resp.data != null && resp.data.Length > 0 && true.Equals (resp.data[0]);
        if (yes) {
            joinStatus = JoinStatus.Joined;
        } else if (!isJoin) {
            joinStatus = JoinStatus.NotJoined;
        }
    }
}
