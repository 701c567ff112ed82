/*
 * Fills one chat row from a ChatMessage and sizes the row's height from the message length.
 * Pressing the row opens the sender's player properties, or closes the property panel when the
 * message is the player's own. The ClanRequest and ClanInvite Ini overloads are empty here, and
 * RequestContainer and InviteContainer override them.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageContainer:MonoBehaviour
{
    public RectTransform thisRect;
    public LayoutElement LayoutComponent;
    public Image BodyImage;
    public Image Icon;
    public int DefaultHeight;

    public Text MessageTxt;
    public Text PlayerNameTxt;
    public Text ClanNameTxt;
    public Text MsgTime;
    public int UserID, ClanID;
    int LeagueID;
	// Use this for initialization

	public void Ini (ChatMessage message) {
        UserID = message.userID;
        ClanID = message.clanID;
        Icon.sprite = Storage.Instance.GetLeagueIconMini(message.leadgueID);
        // A message whose userID equals the logged-in ServerController.UserID gets the self bubble
        // image; all others get the other-player image.
        BodyImage.sprite = (message.userID == ServerController.UserID) ? ChatController.Instance.SelfBodyMessageImage : ChatController.Instance.OtherBodyMessageImage;
        MsgTime.text = ChatController.Instance.GetMessageTime(message.sendTime);
        MessageTxt.text = TextController.ApplyRTL(message.message);
        // An empty or null name falls back to a built label; for userID 42 this gives "User42:".
        string PName = (string.IsNullOrEmpty(message.userName))?MutableString.Start.Add("User").Add(message.userID).Add(":").ToString():message.userName;
        PlayerNameTxt.text = PName;
        // ClanNameTxt is optional on the prefab; the clan name is hidden when clanID is 0 or less.
        if (ClanNameTxt != null)
        {
            ClanNameTxt.text = message.ClanName;
            ClanNameTxt.gameObject.SetActive(message.clanID > 0);
        }

        // A null message counts as length 1. Integer division adds 15 for each full 48 characters:
        // 100 characters add 30 to DefaultHeight, while 47 characters add nothing.
        int messageLength = (message.message != null)?message.message.Length:1;
        LayoutComponent.preferredHeight = DefaultHeight + 15 * (messageLength/48);
	}

    public void ButtonPress() {
        // UserID is the value stored by the last Ini call, and 0 before any call.
        if (UserID != ServerController.UserID) {
            ChatController.Instance.ShowChatPlayerProperties(this);
        } else {
            ChatController.Instance.chatWindow.DisablePropertyObj();
        }
    }

    public virtual void Ini(ClanRequest req)
    {

    }

    public virtual void Ini(ClanInvite req)
    {

    }
}
