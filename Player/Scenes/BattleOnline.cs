using UnityEngine;
using static Start.SceneKit;

namespace Start
{
	/// <summary>
	/// The battle scene's online parts: the command recorder (CommandGenerator) whose commands travel with the turn,
	/// the chat panel (ChatPanel, parked below like MenuManager's panels) that the chat button opens, its alert
	/// (ChatNotification), and the request toast (MultiplayerFeedback) that NetworkGameManager finds when it sends
	/// the turn. Outside GameMode "Online" they disable or remove themselves.
	/// </summary>
	public static partial class BattleScene
	{
		static void BuildOnline(GameObject root)
		{
			GameObject commands = Make("Command Generator");
			Add<CommandGenerator>(commands);

			GameObject panel = Make("Chat Panel", root, Down);
			GameObject input = Make("Chat Input", panel, new Vector3(0, -150, 0));
			Add<BoxCollider>(input, "size", new Vector3(500, 50, 1));
			GameObject messages = Make("Chat Messages", panel);
			GameObject message = Make("Chat Message", panel);
			Add<UILabel>(message);
			message.SetActive(false);
			ChatPanel chat = Add<ChatPanel>(panel, "_inputArea", Add<UIInput>(input), "_scrollView", messages.transform,
				"_messageLabel", message);
			Set(chat, "_sendButton", Button<UIButton>("Chat Send Button", panel, new Vector3(150, -220, 0), "Send", chat.Send));
			Button<UIButton>("Chat Close Button", panel, new Vector3(-150, -220, 0), "Close", () => MenuManager.Instance.HideChat());
			Set(root.GetComponent<MenuManager>(), "_chatPanel", chat);

			GameObject chatButton = root.transform.Find("Chat Button").gameObject;
			Add<BoxCollider>(chatButton, "size", new Vector3(60, 60, 1));
			Add<UIButton>(chatButton).onClick.Add(new EventDelegate(() => MenuManager.Instance.ShowChat()));
			GameObject alert = Make("Chat Notification", chatButton);
			Add<UISprite>(alert, "spriteName", "IF_Chat_Notification", "color", new Color(1, 1, 1, 0));
			Add<ChatNotification>(alert);

			MainMenuScene.Feedback(root);
			commands.SetActive(true);
		}
	}
}
