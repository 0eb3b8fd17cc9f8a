/*
 * Inspector-assigned chat widgets: the input field, the scroll parent, the label template cloned
 * for each message, and the send button.
 */
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public partial class ChatPanel : MonoBehaviour
{
	[SerializeField]
	[Inspect]
	private UIInput _inputArea;

	[Inspect]
	[SerializeField]
	private Transform _scrollView;

	[SerializeField]
	[Inspect]
	private GameObject _messageLabel;

	[SerializeField]
	[Inspect]
	private UIButton _sendButton;
}
